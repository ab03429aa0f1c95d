using System;

/// <summary>
/// The example: starts the game's main scene and reads commands, one a line, from standard input
/// (see README.md).
/// </summary>
public static class Program
{
    public static void Main()
    {
        Host.Launch();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                string output = Host.Run(line);
                if (output != null)
                    Console.WriteLine(output);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
    }
}
