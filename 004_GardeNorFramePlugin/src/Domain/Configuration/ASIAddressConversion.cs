namespace GardeNor.Frame.Plugin.Domain.Configuration
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// Converts addresses between ASI format and 3S format.
  /// </summary>
  /// <remarks>
  /// For more details regrading the ASI address format please refer to "ASI80 Commissioning Kit - ASI Configuration Utility V8.0.0 - Version of November 21, 2011" user manual, page 51.
  /// </remarks>
  public class ASIAddressConversion
  {
    /// <summary>
    /// Used for decoding address. Encoded ASI address flag mask.
    /// </summary>
    private const int extendedAddressFlagFilter = 0x20;

    /// <summary>
    /// Used for decoding address. Encoded ASI address mask.
    /// </summary>
    private const int addressFilter = 0x1F;

    /// <summary>
    /// Device A label.
    /// </summary>
    private const char deviceALabel = 'A';

    /// <summary>
    /// Device B label.
    /// </summary>
    private const char deviceBLabel = 'B';

    /// <summary>
    /// Convert from 3S address format to ASI address format.
    /// </summary>
    /// <param name="address">The address.</param>
    /// <returns>Address with ASI address format.</returns>
    /// <remarks>
    /// 3S address values: 0-31 using addresses A and 32-63 using addresses B
    /// ASI address values: 1-031 using addresses A and 1-031 using addresses B
    /// </remarks>
    public static string ConvertToASIAddressFormat(string address)
    {
      string result = "";

      if (address != null)
      {
        if (address != null)
        {
          var addressResult = 0;
          var noSpaceAddress = address.Trim();

          if (Int32.TryParse(noSpaceAddress, out addressResult))
          {
            // Low five bits are the slave number 0-31; bit 0x20 selects the B address.
            result = (addressResult & addressFilter).ToString();

            if ((addressResult & extendedAddressFlagFilter) != 0)
            {
              result += deviceBLabel;
            }
            else
            {
              result += deviceALabel;
            }
          }
        }
      }
      
      return result;
    }

    /// <summary>
    /// Convert from ASI address format to 3S address format.
    /// </summary>
    /// <param name="address">Address.</param>
    /// <returns>Address in 3S format.</returns>
    /// <remarks>
    /// 3S address values: 0-31 using addresses A and 32-63 using addresses B
    /// ASI address values: 1-031 using addresses A and 1-031 using addresses B
    /// </remarks>
    public static string ConvertFromASIAddressFormat(string address)
    {
      string result = "";

      if (address != null)
      {
        string strippedAddress = address;
        var addressResult = 0;
        
        strippedAddress = strippedAddress.Trim();
        strippedAddress = strippedAddress.ToUpper();

        // A "B" counts only when it is the last character; otherwise an "A" suffix is looked for,
        // so "5B" means B but "B5" does not.
        int deviceSuffixIndex = strippedAddress.IndexOf(deviceBLabel);
        bool isBDevice = true;

        if(deviceSuffixIndex == -1 || deviceSuffixIndex + 1 != strippedAddress.Length)
        {
          isBDevice = false;
          deviceSuffixIndex = strippedAddress.IndexOf(deviceALabel);
        }

        // The suffix is stripped only when it is last, and inner spaces are trimmed, so "5 A"
        // parses as 5.
        if (deviceSuffixIndex != -1 && deviceSuffixIndex + 1 == strippedAddress.Length)
        {
          strippedAddress = strippedAddress.Remove(deviceSuffixIndex);
          strippedAddress = strippedAddress.Trim();
        }
        
        if (Int32.TryParse(strippedAddress, out addressResult))
        {
          // Example: "5B" gives 5 + 32 = 37, "5A" gives 5.
          if (isBDevice) 
          {
              addressResult += extendedAddressFlagFilter;
          }
        } 

        // Unparseable input still produces "0", not an empty string, unlike the reverse
        // conversion.
        result = addressResult.ToString();
      }

      return result;
    }
  }
}
