// The host's entry: builds the app's first scene, then runs one player command a line from stdin.
using System;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string app = "SagiriCasual";
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--app")
                {
                    app = args[i + 1];
                }
            }
            Engine.Start(Scenes.Register(app));
            string line;
            while ((line = Console.ReadLine()) != null && !Engine.Output.Contains("[quit]"))
            {
                Commands.Execute(line);
            }
            return 0;
        }
    }
}
