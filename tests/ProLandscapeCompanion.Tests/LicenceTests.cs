using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Android.Host;
using Portable.Licensing;
using ProLandscapeCompanion.Droid;
using ProPresenter;
using Xunit;

namespace ProLandscapeCompanion.Tests
{
	/// <summary>J7: with no valid licence and the licence FTP refusing, the trial stays and the plan gate prompts to purchase.</summary>
	public class LicenceTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), "vendor-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			App.bIsInTrial = true;
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
		}

		[Fact]
		public void J7_NoLicenceKeepsTheTrialAndOnlyTheTestClearingTheFlagGetsThrough()
		{
			using (Vendor.Start(dir)) AppHost.Start();   // in trial, the first run asks the licence server, which refuses
			var view = AndroidHost.CurrentActivity.Window.DecorView;
			Assert.True(App.bIsInTrial);
			Assert.Empty(Directory.GetFiles(App.regDir));

			// a purchase licence signed with some other key: the app's empty public key verifies nothing
			using (var ec = ECDsa.Create(ECCurve.NamedCurves.nistP256))
			{
				var key = Convert.ToBase64String(ec.ExportEncryptedPkcs8PrivateKey("pw", new PbeParameters(PbeEncryptionAlgorithm.Aes256Cbc, HashAlgorithmName.SHA256, 1000)));
				var licence = License.New().WithUniqueIdentifier(Guid.NewGuid()).As(LicenseType.Standard)
					.WithProductFeatures(new Dictionary<string, string> { { "ProductId", "contractor.subscription.duration1month" }, { "PurchaseState", "0" },
						{ "PurchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() }, { "AndroidID", AndroidHost.DeviceId }, { "DeviceID", AndroidHost.MacAddress } })
					.LicensedTo("user", "user").CreateAndSignWithPrivateKey(key, "pw");
				Assert.True(licence.VerifySignature(Convert.ToBase64String(ec.ExportSubjectPublicKeyInfo())));
				using (var file = File.Create(Path.Combine(App.documentDir, "purchase.lic"))) licence.Save(file);
			}
			Assert.False(MainActivity.CheckLicense());
			Assert.True(App.bIsInTrial);

			Assert.False(MainActivity.IsPlanRegistered(view, 1));
			Assert.Contains("Opening and saving of a plan is only available after purchasing a subscription", AndroidHost.Describe());
			Assert.True(AndroidHost.Tap("OK"));
			Assert.True(App.bIsInTrial);

			App.bIsInTrial = false;
			Assert.True(MainActivity.IsPlanRegistered(view, 1));
		}
	}
}
