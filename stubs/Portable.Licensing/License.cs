// Stand-in of Portable.Licensing: a licence is an XML document signed with ECDSA (SHA-256).
// Keys: private = base64 of a PKCS#8 private key encrypted with the pass phrase; public = base64 SubjectPublicKeyInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Portable.Licensing
{
	public enum LicenseType { Trial = 1, Standard = 2 }

	public class LicenseAttributes
	{
		readonly XElement parent;
		internal LicenseAttributes(XElement parent) { this.parent = parent; }

		public string Get(string key)
		{
			var e = parent.Elements("Feature").FirstOrDefault(x => (string)x.Attribute("name") == key);
			return e == null ? null : e.Value;
		}

		public void Add(string key, string value) { parent.Add(new XElement("Feature", new XAttribute("name", key), value)); }
	}

	/// <summary>
	/// This stub reads back only the product features; Portable.Licensing's License also exposes
	/// its id, type, customer and expiry and checks them through a Validate chain.
	/// </summary>
	public class License
	{
		readonly XElement xml;
		License(XElement xml) { this.xml = xml; }

		public static ILicenseBuilder New() { return new LicenseBuilder(new License(new XElement("License"))); }

		public static License Load(Stream stream) { return new License(XElement.Load(stream)); }

		public void Save(Stream stream) { xml.Save(stream); }

		public LicenseAttributes ProductFeatures { get { return new LicenseAttributes(Child("ProductFeatures")); } }

		internal XElement Child(string name)
		{
			var e = xml.Element(name);
			if (e == null) xml.Add(e = new XElement(name));
			return e;
		}

		byte[] SignedData()
		{
			var copy = new XElement(xml);
			copy.Elements("Signature").Remove();
			return Encoding.UTF8.GetBytes(copy.ToString(SaveOptions.DisableFormatting));
		}

		public void Sign(string privateKey, string passPhrase)
		{
			using (var ecdsa = ECDsa.Create())
			{
				ecdsa.ImportEncryptedPkcs8PrivateKey(passPhrase ?? "", Convert.FromBase64String(privateKey), out _);
				var signature = ecdsa.SignData(SignedData(), HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence);
				xml.Elements("Signature").Remove();
				xml.Add(new XElement("Signature", Convert.ToBase64String(signature)));
			}
		}

		/// <summary>True only when the licence carries a signature that this public key verifies.</summary>
		public bool VerifySignature(string publicKey)
		{
			try
			{
				var signature = (string)xml.Element("Signature");
				if (string.IsNullOrEmpty(publicKey) || string.IsNullOrEmpty(signature)) return false;
				using (var ecdsa = ECDsa.Create())
				{
					ecdsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
					return ecdsa.VerifyData(SignedData(), Convert.FromBase64String(signature), HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence);
				}
			}
			catch (Exception) { return false; }
		}
	}

	public interface ILicenseBuilder
	{
		ILicenseBuilder WithUniqueIdentifier(Guid id);
		ILicenseBuilder As(LicenseType type);
		ILicenseBuilder WithProductFeatures(IDictionary<string, string> productFeatures);
		ILicenseBuilder LicensedTo(string name, string email);
		License CreateAndSignWithPrivateKey(string privateKey, string passPhrase);
	}

	class LicenseBuilder : ILicenseBuilder
	{
		readonly License license;
		internal LicenseBuilder(License license) { this.license = license; }

		public ILicenseBuilder WithUniqueIdentifier(Guid id) { license.Child("Id").Value = id.ToString(); return this; }

		public ILicenseBuilder As(LicenseType type) { license.Child("Type").Value = type.ToString(); return this; }

		public ILicenseBuilder WithProductFeatures(IDictionary<string, string> productFeatures)
		{
			foreach (var kv in productFeatures) license.ProductFeatures.Add(kv.Key, kv.Value);
			return this;
		}

		public ILicenseBuilder LicensedTo(string name, string email)
		{
			var c = license.Child("Customer");
			c.RemoveAll();
			c.Add(new XElement("Name", name), new XElement("Email", email));
			return this;
		}

		public License CreateAndSignWithPrivateKey(string privateKey, string passPhrase)
		{
			license.Sign(privateKey, passPhrase);
			return license;
		}
	}
}
