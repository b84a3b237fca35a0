/*
 * Tests the evaluation limit on generated outputs and the passcode check. Tests that touch
 * RegistrationStore first point the data folder at a new temporary folder, so they start without a
 * saved registration.
 */
using ShippingDocumentsPro.Models;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Tests;

public class RegistrationTests
{
    [Fact]
    public void EvaluationAllowsFiveOutputsThenRefusesWithoutWriting()
    {
        TestData.FreshDataFolder();
        // Five uses succeed, counting the remaining outputs down from 4 to 0.
        for (var expected = 4; expected >= 0; expected--)
        {
            Assert.True(RegistrationStore.TryUseOutput(out var remaining));
            Assert.Equal(expected, remaining);
        }
        var saved = File.ReadAllText(AppPaths.RegistrationFile);

        // A sixth use is refused and reports 0. It leaves the saved file text unchanged, so the
        // stored count stays at 5.
        Assert.False(RegistrationStore.TryUseOutput(out var afterLimit));
        Assert.Equal(0, afterLimit);
        Assert.Equal(saved, File.ReadAllText(AppPaths.RegistrationFile));
        Assert.Equal(5, RegistrationStore.Load().TrialOutputUses);
    }

    [Fact]
    public void RemainingOutputsTreatNegativeUsesAsZeroAndNeverGoBelowZero()
    {
        // Remaining is the limit of 5 minus uses, clamped at zero. So -3 counts as 0 and gives 5,
        // 3 gives 2, and 9 gives 0 rather than -4.
        Assert.Equal(5, RegistrationStore.RemainingTrialOutputs(new RegistrationInfo { TrialOutputUses = -3 }));
        Assert.Equal(2, RegistrationStore.RemainingTrialOutputs(new RegistrationInfo { TrialOutputUses = 3 }));
        Assert.Equal(0, RegistrationStore.RemainingTrialOutputs(new RegistrationInfo { TrialOutputUses = 9 }));
    }

    [Fact]
    public void PasscodesThatDoNotMatchAreRefusedAndNothingRegisters()
    {
        TestData.FreshDataFolder();
        Assert.False(RegistrationCodeService.IsValid(""));
        Assert.False(RegistrationCodeService.IsValid("   "));
        Assert.False(RegistrationCodeService.IsValid("abcd-efgh"));
        Assert.False(RegistrationCodeService.IsValid("0000-0000-0000"));
        Assert.False(RegistrationStore.Load().IsRegistered);
        Assert.Equal(RegistrationStore.TrialOutputLimit, RegistrationStore.RemainingTrialOutputs());
    }
}
