using System;
using System.IO;

namespace Lordalix.Logging
{
    class Logger
    {
        public string Path { get; set; }

        public Logger(string path)
        {
            Path = path;
        }

        public void Debug(string message)
        {
            Write("DEBUG", message);
        }

        public void Error(string message)
        {
            Write("ERROR", message);
        }

        private void Write(string level, string message)
        {
            if (Path != null)
                File.AppendAllText(Path, String.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}", DateTime.Now, level, message, Environment.NewLine));
        }
    }
}
