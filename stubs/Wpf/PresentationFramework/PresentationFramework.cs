// Stand-in for WPF's PresentationFramework (not in Mono), for running view models without a
// window: the message box asks on the console and reads the answer from standard input; no
// answer (end of input) counts as closing the box.
namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4,
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine($"{caption}: {messageBoxText} [{button}]");
            string answer = Console.In.ReadLine();
            if (answer != null && Enum.TryParse(answer.Trim(), true, out MessageBoxResult result) && result != MessageBoxResult.None)
            {
                return result;
            }
            return button == MessageBoxButton.OK ? MessageBoxResult.OK : button == MessageBoxButton.YesNo ? MessageBoxResult.No : MessageBoxResult.Cancel;
        }
    }
}
