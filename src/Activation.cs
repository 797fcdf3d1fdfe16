/*
 * Runs a trial-and-activation check. A file holds two lines, each Triple DES encrypted and Base64
 * encoded: an activation code and an expiry stored as DateTime ticks. A registry value "LOC" under
 * the local machine key holds an encrypted flag that records whether the trial is locked.
 * PromptForActivation reads both, writes a fresh trial record when data is missing, and returns
 * the code, days left, expiry and flag through ref parameters. SoftwareExpired takes those values,
 * shows a message unless the code matches the built-in one, updates the flag, and reports whether
 * the program must stop.
 */
namespace MyMusicTutor
{
  using System;
  using System.IO;
  using System.Security.Cryptography;
  using System.Text;
  using MpcWpf;
  using Microsoft.Win32;
  using System.Globalization;

  internal class Activation
  {
    /// <summary>
    /// Reverses EncryptString: it Base64-decodes value, runs the bytes through the Triple DES
    /// decryptor into memory and reads the result as UTF-8. Null or empty input returns "" before
    /// the shared provider's key is touched. A malformed Base64 string throws out of this method.
    /// </summary>
    public static string DecryptString(string value)
    {
      if (string.IsNullOrEmpty(value))
        return "";

      // Activation key
      Csp.Key = System.Convert.FromBase64String("BASE64_TRIPLEDES_KEY_PLACEHOLDER");
      Csp.IV = System.Convert.FromBase64String("BASE64_IV_PLACEHOLDER");
      
      MemoryStream mStream = null;

      try
      {
        byte[] data = System.Convert.FromBase64String(value);
        
        mStream = new MemoryStream();
        ICryptoTransform decryptor = Csp.CreateDecryptor(Csp.Key, Csp.IV);
        CryptoStream encryptStream = new CryptoStream(mStream, decryptor, CryptoStreamMode.Write);
        encryptStream.Write(data, 0, data.Length);
        encryptStream.FlushFinalBlock();
        
        string result = Encoding.UTF8.GetString(mStream.ToArray());
        
        // The reference is cleared before the CryptoStream is closed because closing it also
        // closes the memory stream it writes into, and the finally block would otherwise dispose
        // that stream again.
        mStream = null;
        encryptStream.Close();
        
        return result;
      }
      finally
      {
        // This is non-null only when an exception happened before the reference was cleared.
        if (mStream != null)
          mStream.Dispose();
      }
    }

    /// <summary>
    /// Encrypts the UTF-8 bytes of value with the same key and IV that DecryptString uses and
    /// returns them Base64 encoded, so the output decrypts back to value. Null or empty input
    /// returns "".
    /// </summary>
    public static string EncryptString(string value)
    {
      if (string.IsNullOrEmpty(value))
        return "";

      MemoryStream mStream = null;

      try
      {
        mStream = new MemoryStream();

        // Activation key
        Csp.Key = System.Convert.FromBase64String("BASE64_TRIPLEDES_KEY_PLACEHOLDER");
        Csp.IV = System.Convert.FromBase64String("BASE64_IV_PLACEHOLDER");

        ICryptoTransform encryptor = Csp.CreateEncryptor(Csp.Key, Csp.IV);
        byte[] data = Encoding.UTF8.GetBytes(value);
        CryptoStream encryptStream = new CryptoStream(mStream, encryptor, CryptoStreamMode.Write);
        encryptStream.Write(data, 0, data.Length);
        encryptStream.FlushFinalBlock();
        
        string result = Convert.ToBase64String(mStream.ToArray());

        mStream = null;
        encryptStream.Close();
        
        return result;
      }
      finally
      {
        if (mStream != null)
          mStream.Dispose();
      }
    }

    /// <summary>
    /// The file must already exist, because StreamReader throws if it is missing. The first line is
    /// decrypted, trimmed and stripped of dashes, so "AB-CD" is compared later as "ABCD". The
    /// second line is decrypted to a ticks string. The method returns false only when the code
    /// equals the built-in one, which tells the caller that no prompt is needed.
    /// </summary>
    public static bool PromptForActivation(string fileName, ref string activationCode, ref int daysUntilExpiration, ref string expirationDate, ref string lockedFlag)
    {
      using (StreamReader sr = new StreamReader(fileName))
      {
        // Code
        activationCode = sr.ReadLine();

        if (activationCode != null)
        {
          activationCode = DecryptString(activationCode);
          activationCode = activationCode.Trim();
          activationCode = activationCode.Replace("-", "");
        }

        // Expiration
        expirationDate = sr.ReadLine();

        if (expirationDate != null)
        {
          expirationDate = DecryptString(expirationDate);
          expirationDate = expirationDate.Trim();
        }
      }

      var regKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\TaldeRio\\My Music Tutor\\");

      if (regKey != null)
      {
        // A missing LOC value reaches DecryptString as null and comes back as "". lockedFlag can
        // therefore stay null only when the key could not be opened.
        lockedFlag = DecryptString((string)regKey.GetValue("LOC"));
      }

      // A new record is written when a line or the flag is missing, or when both lines are empty
      // and the flag reads "false". The code is blanked and an expiry is computed from today's
      // date at midnight.
      if (activationCode == null || expirationDate == null || lockedFlag == null || (string.IsNullOrEmpty(activationCode) && string.IsNullOrEmpty(expirationDate) && lockedFlag == "false"))
      {
        activationCode = "";
        DateTime expireDate;

        if (lockedFlag == "true")
        {
          // For example, on the 10th a locked trial gets an expiry on the 9th and 0 days, while an
          // unlocked trial gets the 13th and 3 days.
          expireDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day) - new TimeSpan(1, 0, 0, 0);
          daysUntilExpiration = 0;
        }
        else
        {
          expireDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day) + new TimeSpan(3, 0, 0, 0);
          daysUntilExpiration = 3;
        }

        // Storing raw ticks lets the branches below turn the string back into a date with
        // long.TryParse.
        expirationDate = expireDate.Ticks.ToString(CultureInfo.CurrentCulture);

        using (StreamWriter sr = new StreamWriter(fileName))
        {
          // The code line is written blank and unencrypted, so on the next read DecryptString
          // returns "" for it.
          sr.WriteLine(activationCode);
          sr.WriteLine(EncryptString(expirationDate));
        }

        return true;
      }

      // This branch handles a trial with no code. A locked flag gives 0 days. Otherwise the days
      // left are the whole days from today's midnight to the stored expiry, so an expiry on the
      // 13th read on the 11th gives 2.
      if (string.IsNullOrEmpty(activationCode) && !string.IsNullOrEmpty(expirationDate))
      {
        if (lockedFlag != "false")
        {
          daysUntilExpiration = 0;
        }
        else
        {
          long ticks;

          // When the expiry does not parse, the method returns with daysUntilExpiration left as
          // the caller passed it.
          if (!long.TryParse(expirationDate, out ticks))
            return true;

          var expDays = new DateTime(ticks);
          var nowDays = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
          TimeSpan expireTime = expDays - nowDays;
          daysUntilExpiration = expireTime.Days;

          // A count above the 3-day trial length is forced to 0.
          if (daysUntilExpiration > 3)
          {
            daysUntilExpiration = 0;
          }
        }

        return true;
      }

      // A wrong code is handled like a missing code. The difference is that an empty expiry leaves
      // ticks at 0, which is year 1, so the day count comes out negative.
      if (!string.IsNullOrEmpty(activationCode) && activationCode != ActivationCode)
      {
        if (lockedFlag != "false")
        {
          daysUntilExpiration = 0;
        }
        else
        {
          long ticks = 0L;

          if (!string.IsNullOrEmpty(expirationDate))
          {
            if (!long.TryParse(expirationDate, out ticks))
              return true;
          }

          var expDays = new DateTime(ticks);
          DateTime nowDays = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
          TimeSpan expireTime = expDays - nowDays;
          daysUntilExpiration = expireTime.Days;

          if (daysUntilExpiration > 3)
          {
            daysUntilExpiration = 0;
          }
        }

        return true;
      }

      if (activationCode == ActivationCode)
        return false;

      // This line is reached when both lines are empty and the flag is anything other than
      // "false".
      return true;
    }

    /// <summary>
    /// Returns true when the program must stop. A matching code rewrites LOC as an encrypted
    /// "false" and passes without a message. Any flag other than "false" shows the expired message.
    /// An unlocked trial with days left shows a countdown and may run; for example, 2 shows "2 days
    /// left". With zero or fewer days, LOC is set to "true", so later calls take the locked branch.
    /// </summary>
    public static bool SoftwareExpired(string strActivationCode, int iDaysUntilExpiration, string strLockedFlag)
    {
      string strMessage;

      if (strActivationCode == ActivationCode)
      {
        var regKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\TaldeRio\\My Music Tutor\\");

        if (regKey != null)
        {
          regKey.SetValue("LOC", Activation.EncryptString("false"));
        }

        return false;
      }

      if (strLockedFlag != "false")
      {
        strMessage = "A valid 'Activation Code' has not been entered.\r\n\r\nThe trial period has expired.";
        MpcWpf.MpcMessageBox.ShowDialog(strMessage, "Invalid Activation", "", "", false, MessageType.Error);

        return true;
      }

      if (iDaysUntilExpiration > 0 && strLockedFlag == "false")
      {
        strMessage = string.Format(CultureInfo.CurrentCulture, "A valid 'Activation Code' has not been entered.\r\n\r\n{0} days left in the trial period.", iDaysUntilExpiration);

        // Exactly one day uses singular wording.
        if (iDaysUntilExpiration == 1)
        {
          strMessage = "A valid 'Activation Code' has not been entered.\r\n\r\n1 day left in the trial period.";
        }

        MpcWpf.MpcMessageBox.ShowDialog(strMessage, "Invalid Activation", "", "", false, MessageType.Error);
        return false;
      }

      if (iDaysUntilExpiration <= 0)
      {
        var regKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\TaldeRio\\My Music Tutor\\");

        if (regKey != null)
        {
          regKey.SetValue("LOC", Activation.EncryptString("true"));
        }

        strMessage = "A valid 'Activation Code' has not been entered.\r\n\r\nThe trial period has expired.";
        MpcWpf.MpcMessageBox.ShowDialog(strMessage, "Invalid Activation", "", "", false, MessageType.Error);

        return true;
      }

      return true;
    }

    /// <summary>
    /// The private constructor prevents instances, because every member is static.
    /// </summary>
    private Activation()
    {
    }
    private const string ActivationCode = "ACTIVATIONCODEPLACEHOLDER";
    /// <summary>
    /// Both crypto methods share this provider and set its Key and IV before each use.
    /// </summary>
    private static readonly SymmetricAlgorithm Csp = new TripleDESCryptoServiceProvider();
  }
}
