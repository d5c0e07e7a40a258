using System;
using System.ComponentModel;
using System.Threading.Tasks;
using LicenseService;
using Xunit;

namespace ILNumerics.Tests.Licensing
{
    // No licence is installed or embedded on this machine and none is made, so every check refuses.
    public class LicensingTests
    {
        // Licensed as Segment, numpy and Optimization are.
        [LicenseProvider(typeof(RenbeRix.RuntimeLicenseProvider))]
        public class RuntimeLicensed { }

        // Licensed as the toolbox's ILLicHelper class is.
        [LicenseProvider(typeof(RenbeRix.ILLicenseProvider))]
        public class ProviderLicensed { }

        [Theory]
        [InlineData(typeof(RuntimeLicensed))]
        [InlineData(typeof(ProviderLicensed))]
        [InlineData(typeof(RenbeRix.ILLicense))] // what every Segment validates
        public void ValidatingALicensedTypeRefuses(Type type)
        {
            // IsValid answers false without throwing, while Validate on the same type must throw;
            // any exception type passes.
            Assert.False(LicenseManager.IsValid(type));
            Assert.ThrowsAny<Exception>(() => LicenseManager.Validate(type));
        }

        [Fact]
        public async Task LicenseRefreshIsRefusedByTheService()
        {
            using var service = new LicenseServiceHost();
            var guid = Guid.NewGuid();
            var reply = new TaskCompletionSource<RenbeRix.LicensingSVCResponse>();

            // The refresh reports through the callback only, so the TaskCompletionSource turns its
            // reply into a task the test can await.
            RenbeRix.ILLicenseProvider.BeginRefreshLicenses(reply.SetResult, guid, null, service.Uri, "machine");
            // The wait is bounded: a callback that never comes fails the test after 30 s instead
            // of hanging it.
            var response = await reply.Task.WaitAsync(TimeSpan.FromSeconds(30));

            Assert.False(response.IsSuccess);
            // The refusal names the very GUID that was sent.
            Assert.Equal("No license is granted for '" + guid + "'.", response.Message);
        }

        [Fact]
        public async Task RefreshWithNoServiceReportsTheFailureToTheCallback()
        {
            Uri closed;
            // The host is disposed before the call, so its URI has no listener and the failure
            // must come back through the callback rather than as an exception.
            using (var service = new LicenseServiceHost()) closed = service.Uri;
            var reply = new TaskCompletionSource<RenbeRix.LicensingSVCResponse>();

            RenbeRix.ILLicenseProvider.BeginRefreshLicenses(reply.SetResult, Guid.NewGuid(), "a@b.example", closed, "machine");
            var response = await reply.Task.WaitAsync(TimeSpan.FromSeconds(30));

            Assert.False(response.IsSuccess);
            Assert.StartsWith("There was an error communicating", response.Message);
        }
    }
}
