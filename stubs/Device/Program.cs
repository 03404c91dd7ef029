// The stand-in device's console: one input a line, the screen printed after each.
namespace StandIn
{
    public static class Program
    {
        public static void Main()
        {
            new StandInDevice().Run(System.Console.In);
        }
    }
}
