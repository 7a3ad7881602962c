// Stand-in for the PlistCS library's Plist reader: it hands the parsing on to the plist-cil package and
// gives back PlistCS's shapes (Dictionary<string, object>, List<object>, string, int/long, double, bool, DateTime, byte[]).
using System.Collections.Generic;
using System.Linq;
using Claunia.PropertyList;

namespace PlistCS
{
    public static class Plist
    {
        public static object readPlist(string path)
        {
            return Convert(PropertyListParser.Parse(path));
        }

        static object Convert(NSObject node)
        {
            switch (node)
            {
                case NSDictionary dict: return dict.ToDictionary(kv => kv.Key, kv => Convert(kv.Value));
                case NSArray array: return array.Select(Convert).ToList();
                case NSNumber number:
                    if (number.isBoolean()) return number.ToBool();
                    if (number.isInteger()) return number.ToLong() >= int.MinValue && number.ToLong() <= int.MaxValue ? (object)number.ToInt() : number.ToLong();
                    return number.ToDouble();
                case NSString text: return text.Content;
                case NSDate date: return date.Date;
                case NSData data: return data.Bytes;
                default: return node == null ? null : node.ToString();
            }
        }
    }
}
