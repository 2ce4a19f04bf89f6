using System;
using System.Globalization;

using Lordalix.Config;
using Lordalix.Logging;

namespace NetAppUtils
{
    static class Utils
    {
        public static Logger CreateLogger(Config cfg)
        {
            return new Logger(cfg["debug"] as string);
        }

        public static T Convert<T>(string value, string name)
        {
            try
            {
                return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw new FormatException(String.Format("{0} is not a valid {1}: '{2}'", name, typeof(T).Name, value), e);
            }
        }
    }
}
