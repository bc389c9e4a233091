// The phone on a terminal: prints the app's screen, then reads one command a line (see Phone.Do)
// and prints the screen after each. Ends on `quit`, at the end of the input or when the app closes.
using System;

namespace Device
{
    public static class Program
    {
        public static void Main()
        {
            var phone = new Phone();
            Console.Write(phone.Start());
            string line;
            while (!phone.Ended && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Console.Write(phone.Do(line));
            }
        }
    }
}
