// Stand-in for the outside licence library PG.SerialKeyMaker.Utility.API, which cannot be had
// here. It holds only the members LicenseManager calls, and ValidateKey always answers that the
// key is not valid: no key is ever accepted.
namespace PG.SerialKeyMaker.Utility.API
{
	public class classLogging
	{
	}

	public class classKeyValidation
	{
		public bool IsCurrentlyValid
		{
			get { return false; }
		}
	}

	public class classLicense
	{
		public classLicense(string publicKey, classLogging log)
		{
		}

		public classKeyValidation ValidateKey(string key)
		{
			return new classKeyValidation();
		}
	}
}
