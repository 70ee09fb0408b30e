/*
 * Sets both the formatting culture and the UI culture of a thread, to either the invariant culture
 * or US English. The current-thread helpers pass Thread.CurrentThread to these extension methods.
 */
using System.Globalization;
using System.Threading;

namespace TelbeRen.ValiFrame.Base
{
  public static class VFCulture
  {
    public static void SetCultureInvariantOnCurrentThread()
    {
      SetCultureInvariant(Thread.CurrentThread);
    }

    public static void SetCultureEnglishOnCurrentThread()
    {
      SetCultureEnglish(Thread.CurrentThread);
    }

    public static void SetCultureInvariant(this Thread thread)
    {
      thread.CurrentCulture   = CultureInfo.InvariantCulture;
      thread.CurrentUICulture = CultureInfo.InvariantCulture;
    }
    public static void SetCultureEnglish(this Thread thread)
    {
     // Passing false ignores user overrides from the system settings, so the stock en-US formats
     // apply.
     thread.CurrentCulture   = new CultureInfo("en-US", false);
     thread.CurrentUICulture = new CultureInfo("en-US", false);
    }

  }
}
