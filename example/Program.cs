// The start: builds the game's scene and plays it with the commands typed on standard input.
using System;

namespace Cubiq {
    public static class Program {
        public static void Main() {
            Scene.Build();
            Commands.Run(Console.In, Console.Out);
        }
    }
}
