// The phone on a terminal: prints the app's screen, then reads one command a line (see Phone.Do)
// and prints the screen after each. Ends on `quit`, at the end of the input or when the app closes.
// Arguments KEY=VALUE are the extras of the launch, as a tapped push notification gives them (tipoNotificacao=TRANSACAO …).
using System;
using Android.OS;

namespace Device
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Bundle extras = null;
            foreach (var arg in args)
                if (arg.IndexOf('=') > 0)
                    (extras ??= new Bundle()).PutString(arg.Substring(0, arg.IndexOf('=')), arg.Substring(arg.IndexOf('=') + 1));
            var phone = new Phone();
            Console.Write(phone.Start(extras));
            string line;
            while (!phone.Ended && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Console.Write(phone.Do(line));
            }
        }
    }
}
