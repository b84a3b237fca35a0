/*
 * Stored registration details plus a count of trial output uses, starting at zero.
 */
namespace ShippingDocumentsPro.Models;

public class RegistrationInfo
{
    public string CustomerName { get; set; } = "";
    public string Email { get; set; } = "";
    public string RegistrationCode { get; set; } = "";
    public DateTime? RegisteredAt { get; set; }
    public int TrialOutputUses { get; set; } = 0;

    /// <summary>
    /// Recomputed on every read by passing the current RegistrationCode to
    /// RegistrationCodeService.IsValid.
    /// </summary>
    public bool IsRegistered => Services.RegistrationCodeService.IsValid(RegistrationCode);
}
