/*
 * Runs a delegate on a single-threaded apartment (STA) thread and waits for it to finish. If the
 * caller is already STA, the delegate runs inline; otherwise it runs on a new STA thread that
 * takes the caller's cultures. The generic overload goes through ReturnValueEncapsulation, which
 * keeps the delegate and its result in fields so that a parameterless ThreadStart can hand back a
 * value.
 */
using System.Threading;

namespace TelbeRen.ValiFrame.Base
{
  public static class VFApartmentStateControl
  {
    public static void EnforceSTA(ThreadStart method)
    {
      if (Thread.CurrentThread.GetApartmentState() ==  ApartmentState.STA)
      {
        method();
        return;
      }

      Thread thread = new Thread(new ThreadStart(method));
      // Copying both cultures makes formatting and resources on the new thread match the caller's.
      thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
      thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
      // Join blocks the caller until the method ends, so both overloads run synchronously.
      thread.Join();
    }

    public static T EnforceSTA<T>(System.Func<T> method)
    {
      // ReturnValueEncapsulation is needed, since we want to return
      // a value from the Thread.
      var encapsulation = new ReturnValueEncapsulation<T>();

      return encapsulation.EnforceSTA(method);
    }

    internal class ReturnValueEncapsulation<T>
    {
      public T EnforceSTA(System.Func<T> method)
      {
        m_Method = method;
        VFApartmentStateControl.EnforceSTA(new ThreadStart(Start));
        // The field is set by this point because EnforceSTA either ran Start inline or joined its
        // thread.
        return m_ReturnValue;
      }

      private void Start()
      { m_ReturnValue = m_Method(); }

      private System.Func<T> m_Method;
      private T m_ReturnValue;
    }
  }
}
