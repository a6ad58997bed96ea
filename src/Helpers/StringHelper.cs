/*
 * String extension methods that search or replace using a caller-chosen StringComparison.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace Esri.prosdk_utilities.Helpers
{
  public static class StringHelper
  {
    public static bool Contains(this string source, string toCheck, StringComparison comp)
    {
      return source.IndexOf(toCheck, comp) >= 0;
    }

    public static string Replace(this string thisString, string findString, string replaceString, StringComparison stringComparison)
    {
      var result = thisString;
      var index = result.IndexOf(findString, stringComparison);

      while (index != -1)
      {
        result = result.Remove(index, findString.Length);
        result = result.Insert(index, replaceString);
        // Search resumes after the inserted text, so a replacement containing findString is not
        // matched again; for example, replacing "a" with "b" in "aAa" under OrdinalIgnoreCase
        // gives "bbb".
        index += replaceString.Length;

        index = result.IndexOf(findString, index, stringComparison);
      }

      return result;
    }
  }
}
