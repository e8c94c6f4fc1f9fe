/*
 * Formats a decimal as currency by finding the first specific culture whose region uses the given
 * ISO currency code, compared case-insensitively. If no culture matches, it falls back to a plain
 * two-decimal number.
 */
using System;
using System.Linq;
using System.Globalization;

namespace Lanretor.Formats
{
  public static class DecimalExtensions
  {
    public static string FormatCurrency(this decimal amount, string currencyCode)
    {
      var cultureInfo = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                          .Select(c => new { c, r = new RegionInfo(c.Name) })
                          .Where(a => a.r != null && a.r.ISOCurrencySymbol.ToUpper() == currencyCode.ToUpper())
                          .Select(a => a.c)
                          .FirstOrDefault();
      if (cultureInfo == null)
      {
        // With no match, for example, 3.5m gives "3.50", using the current culture's decimal
        // separator.
        return amount.ToString("0.00"); // Culture not found
      }
      else
      {
        return string.Format(cultureInfo, "{0:C}", amount);
      }
    }
  }
}
