using System;
using System.Threading;
using UnityEngine;

/// <summary>
/// The host: runs the frame loop in real time until end of input or Application.Quit.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Thread reader = new Thread(() =>
        {
            while (Console.ReadLine() != null) { }
            Engine.QuitRequested = true;
        });
        reader.IsBackground = true;
        reader.Start();
        while (!Engine.QuitRequested)
        {
            Engine.Step(0.02f);
            Thread.Sleep(20);
        }
    }
}
