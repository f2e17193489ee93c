// The start: the engine's part. Roles come with the start issue.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.Error.WriteLine("usage: Host lobby|client");
        return 2;
    }
}
