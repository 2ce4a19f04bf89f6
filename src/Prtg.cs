using System;
using System.Collections.Generic;
using System.Security;

namespace Lordalix.Xml
{
    enum UnitType { Count, BytesBandwidth }
    enum ModeType { Absolute }
    enum DecimalModeType { Auto }

    class Result
    {
        public string Channel { get; set; }
        public ulong Value { get; set; }
        public UnitType Unit { get; set; }
        public ModeType Mode { get; set; }
        public DecimalModeType DecimalMode { get; set; }

        public Result(string channel, ulong value)
        {
            Channel = channel;
            Value = value;
        }

        public override string ToString()
        {
            return String.Format("<result><channel>{0}</channel><value>{1}</value><unit>{2}</unit><mode>{3}</mode><decimalMode>{4}</decimalMode></result>", Channel, Value, Unit, Mode, DecimalMode);
        }
    }

    class Prtg
    {
        public string Text { get; set; }
        public bool Error { get; set; }
        public List<Result> Results { get; } = new List<Result>();

        public Prtg(string text) : this(text, false)
        {
        }

        public Prtg(string text, bool error)
        {
            Text = text;
            Error = error;
        }

        public override string ToString()
        {
            return String.Format("<prtg>{0}<text>{1}</text></prtg>", Error ? "<error>1</error>" : String.Join("", Results), SecurityElement.Escape(Text));
        }
    }
}
