/*
 * Tracks a trial period and a license registration, keeping them in App.Settings between runs. The
 * constructor loads the stored key, registration date, installation date and days-to-expiry count,
 * decrypting the key and recording today as the installation date on first run. Register validates
 * a key through the serial-key library and, on success, stores it with today's date, while
 * Deregister clears both and moves the installation date forward. IsRegistered re-validates the
 * stored key through CheckRegistration on every read, and each path that changes state ends in
 * SaveSettings, which writes all four values back.
 */
using System;
using System.Security.Cryptography;
using EldeTec.Forms;

#region Using Directives

using System.Windows.Forms;

#endregion

namespace EldeTec
{
	/// <summary>
	///     Handles license registration and the trial period.
	/// </summary>
	public class LicenseManager
	{
		public int DaysTillExpiration
		{
			set { daysTillExpiration = value; }
			get { return daysTillExpiration; }
		}

		/// <summary>
		///     Checks to see if key is valid
		/// </summary>
		/// <returns></returns>
		public bool IsRegistered
		{
			get
			{
				if (string.IsNullOrEmpty(licenseKey) || registrationDate == DateTime.MinValue)
					return false;
				var ret = CheckRegistration();
				if (ret == true)
					return true;
				// A null result from CheckRegistration counts as registered here; only an explicit
				// false makes this property false.
				return !ret.HasValue;
			}
		}

		public int TrialDaysLeft
		{
			// Recomputed on every read, so the value drops by one each calendar day and goes
			// negative once the trial has passed.
			get { return CheckTrialExpiry(); }
		}

		public DateTime RegistrationDate
		{
			set { registrationDate = value; }
			get { return registrationDate; }
		}

		public DateTime InstallationDate
		{
			set { installationDate = value; }
			get { return installationDate; }
		}

		public string LicenseKey
		{
			get { return licenseKey; }
			set { licenseKey = value; }
		}

		#region Private Methods

		#region Constructor

		public LicenseManager()
		{
			// ReadSettings may itself call SaveSettings, so constructing an instance can write
			// settings on first run.
			ReadSettings();
		}

		#endregion

		#region Register, DeRegister, CheckRegistration Methods

		/// <summary>
		///     Registers software
		/// </summary>
		/// <param name="licenseKey"></param>
		/// <returns></returns>
		public string Register(string licenseKey)
		{
			//first check that licenseKey has been set
			if (string.IsNullOrEmpty(licenseKey))
			{
				MessageForm.Show("You must provide a valid license key. \nPlease try again", DIALOGTITLE,
				                 MessageBoxButtons.OK, MessageBoxIcon.Information, false);
				return "ERROR_NOKEY";
			}
			//now validate the key
			var status = VerifySerialNumber(licenseKey) ? "SUCCESS" : "ERROR_INVALIDKEY";
			if (status == "SUCCESS")
			{
				this.licenseKey = licenseKey;
				// A non-MinValue registration date is required by IsRegistered and
				// CheckRegistration, so setting it here is what makes the stored key count.
				registrationDate = DateTime.Today;
				SaveSettings();
				return status;
			}
				//handle error 1. User key not valid
			else
			{
				ReportError(status);
				return status;
			}
		}

		/// <summary>
		///     DeRegisters software
		/// </summary>
		/// <returns></returns>
		public bool Deregister()
		{
			//check that licenceKey has been set
			if (string.IsNullOrEmpty(licenseKey))
			{
				return false;
			}
			var status = "SUCCESS";
			if (status == "SUCCESS")
			{
				licenseKey = "";
				registrationDate = DateTime.MinValue;
				//Make sure they can see the trial message
				var xDate = DateTime.Today.AddDays(10 - TRIAL_DAYS);
				if (xDate > installationDate)
				{
					installationDate = xDate;
				}
				SaveSettings();
				return true;
			}
			else
			{
				ReportError(status);
				return false;
			}
		}

		/// <summary>
		///     Check status of registration
		/// </summary>
		public bool? CheckRegistration()
		{
			//first check if we have a licencseKey set        
			if (string.IsNullOrEmpty(licenseKey))
				return false;
			// MinValue marks "not registered"; Deregister and a failed check here both set it.
			if (registrationDate == DateTime.MinValue)
				return false;
			//now verify the key
			var status = VerifySerialNumber(licenseKey) ? "SUCCESS" : "ERROR_INVALIDKEY";
			//if we get a successful result, then do nothing, otherwise report error
			if (status == "SUCCESS")
				return true;
			var msg = "";
			switch (status)
			{
				case "ERROR_INVALIDKEY":
					msg = "your EldeTec license key is not valid";
					break;
				case "ERROR_EXPIREDKEY":
					msg = "your EldeTec license key has expired";
					break;
				case "ERROR_INVALIDMACHINE":
					msg = "your EldeTec license key has been registered on another computer";
					break;
				case "ERROR_MAXCOUNT":
					msg = "your EldeTec license key has been registered the maximum number of times allowed";
					break;
			}
			// A recognised failure clears the registration date and saves, so later reads of
			// IsRegistered stop at the MinValue check without calling the validator again.
			if (!string.IsNullOrEmpty(msg))
			{
				MessageForm.Show("Problem: " + msg, DIALOGTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, false);
				registrationDate = DateTime.MinValue;
				SaveSettings();
				return false;
			}
			return null; //don't know if it's valid or not because of error
		}

		/// <summary>
		///     Reports error that occurred during verification
		/// </summary>
		/// <param name="status"></param>
		private void ReportError(string status)
		{
			string msg;
			switch (status)
			{
				case "ERROR_NO_CONNECTION":
					msg = "unable to contact the registration server";
					break;
				case "ERROR_UNEXPECTED_RESPONSE":
					msg = "unable to process registration - error code 97";
					break;
				case "ERROR_UNEXPECTED_STATUS_RESPONSE":
					msg = "unable to process registration - error code 96";
					break;
				case "ERROR_DAYS":
					msg = "unable to process registration - error code 99";
					break;
				case "ERROR_USE_COUNT":
					msg = "unable to process registration - error code 98";
					break;
				case "ERROR_INVALIDKEY":
					msg = "the license key is invalid";
					break;
				case "ERROR_INVALIDPRODUCT":
					msg = "unable to process registration - error code 95";
					break;
				case "ERROR_EXPIREDKEY":
					msg = "this license key has expired";
					break;
				case "ERROR_INVALIDMACHINE":
					msg = "this license key has already been registered on another computer";
					break;
				case "ERROR_MAXCOUNT":
					msg = "this license key has been registered the maximum number of times allowed";
					break;
				default:
					// Codes not listed above are shown to the user as the raw status string.
					msg = status;
					break;
			}

			MessageForm.Show("Error: " + msg
			                 , DIALOGTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, false);
		}

		#endregion

		#region ReadSettings, SaveSettings, Encrypt, Decrypt Methods

		private void ReadSettings()
		{
			// Decrypt returns an empty string when decryption throws, so a stored key that cannot
			// be read is treated as no key.
			licenseKey = Decrypt(App.Settings.LicenseKey);
			registrationDate = App.Settings.RegistrationDate;
			installationDate = App.Settings.InstallationDate;
			if (App.Settings.ExpiryDate > DateTime.MinValue)
			{
				// TimeSpan.Days drops the fractional part; an expiry five days ahead gives 5, and
				// a past expiry gives a negative count.
				var expr = App.Settings.ExpiryDate - DateTime.Today;
				daysTillExpiration = expr.Days;
			}
			else
				daysTillExpiration = 0;
			// MinValue means no installation has been recorded, so the first run starts the trial
			// today and saves it at once.
			if (installationDate == DateTime.MinValue)
			{
				installationDate = DateTime.Today;
				SaveSettings();
			}
		}

		private void SaveSettings()
		{
			App.Settings.LicenseKey = Encrypt(licenseKey); //SAVE THE KEY ENCRYPTED, DONT STORE ENCRYPT KEY AS A PROPERTY
			App.Settings.RegistrationDate = registrationDate;
			App.Settings.InstallationDate = installationDate;
			// The expiry is stored as a date rebuilt from the day count, so reading and saving on
			// the same day keeps the same date.
			App.Settings.ExpiryDate = DateTime.Today.AddDays(daysTillExpiration);
			App.Settings.Save();
		}

		private string Encrypt(string str)
		{
			// Null or empty keys are stored unchanged, so a deregistered key is saved as empty
			// rather than encrypted.
			if (string.IsNullOrEmpty(str))
				return str;
			var encStr = Crypto.Encrypt(str, password);
			Crypto.Decrypt(encStr, password);
			return encStr;
		}

		private string Decrypt(string str)
		{
			if (string.IsNullOrEmpty(str))
				return str;
			try
			{
				// Any exception from Crypto.Decrypt, such as malformed input, is swallowed by the
				// catch below and reported as an empty string.
				return Crypto.Decrypt(str, password);
			}
			catch
			{
				return "";
			}
		}

		#endregion

		#region Non - Registration Methods

		private int CheckTrialExpiry()
		{
			// installationDate holds a date with no time part, so the difference is whole days;
			// installed ten days ago gives 30 - 10 = 20.
			var time = installationDate.AddDays(TRIAL_DAYS) - DateTime.Now.Date;
			return time.Days;
		}

		private bool VerifySerialNumber(string sn)
		{
			var strPublicKeyGood =
				"ENCRYPTED_PUBLIC_KEY_PLACEHOLDER";
			//this bit of code decrypts the keyword for check against arbitrary serial stuff
			var free = new PG.SerialKeyMaker.Utility.API.classLicense(Decrypt(strPublicKeyGood), (PG.SerialKeyMaker.Utility.API.classLogging)null);
			// Only IsCurrentlyValid from the library result decides validity; the logging argument
			// is passed as null.
			var freeTry = free.ValidateKey(sn);
			return freeTry.IsCurrentlyValid;
		}

		#endregion

		#endregion

		#region Private Fields

		private int daysTillExpiration;
		/// <summary>
		/// DateTime.MinValue here means the software is not registered.
		/// </summary>
		private DateTime registrationDate;
		private DateTime installationDate;
		private string licenseKey;
		private string DIALOGTITLE = "EldeTec License";
		private int TRIAL_DAYS = 30;
		private string password = "PASSWORD_PLACEHOLDER";

		#endregion
	}
}
