/*
 * Keeps parameter/value pairs in insertion order and joins them into one argument string;
 * AddArgument appends even when the name already exists, while SetArgument only changes an entry
 * that is already there.
 */
using System.Collections.Generic;
using System.Linq;

namespace UsabilityStudio.Data_Classes
{
    public class CommandArguments
    {
        private List<Item> args = new List<Item> ();

        public void AddArgument(string param , string value)
        {
            args.Add(new Item() { param = param, value = value }) ;
        }
        public void SetArgument(string param, string value)
        {
            var item = args.FirstOrDefault(x => x.param == param);
            // Only the first entry with that name changes, and an unknown name is ignored without
            // error.
            if (item != null)item.value = value;
        }
        public string toString()
        {
            string retStr = "";
            foreach (var item in args)
            {
                // No separator comes before the quote: param "-o" with value "a" gives -o"a" plus
                // a space, so the result ends with a trailing space.
                retStr += item.param + '"' + item.value + "\" ";
            }
            return retStr;
        }
        public class Item
        {
            public string param { set; get; }
            public string value { get; set; }
        }
    }
}
