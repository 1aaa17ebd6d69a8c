/*
 * Loads the sample persons, prints each name with its total, then edits the first person to show
 * the recomputed total after a wage change and the validation message for a negative month count.
 */
using System;
using System.ComponentModel;
using System.Text;
using PersonLib;

namespace PersonLib.Example {
    public static class Program {
        public static void Main() {
            // A UTF-8 encoding without a byte-order mark lets the Chinese names and messages print
            // without a stray leading mark.
            Console.OutputEncoding = new UTF8Encoding(false);
            var persons = new GetDatas().GetPersons();
            foreach (var person in persons) {
                Console.WriteLine("{0}: Total {1}", person.Name, person.Total);
            }

            var edited = persons[0];
            edited.Wage = 5000.0;
            Console.WriteLine("{0} with Wage 5000: Total {1}", edited.Name, edited.Total);
            edited.Monthes = -1;
            Console.WriteLine("{0} with Monthes -1: {1}", edited.Name, ((IDataErrorInfo)edited)["Monthes"]);
        }
    }
}
