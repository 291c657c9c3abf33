/*
 * Turns command-line arguments into a dictionary and reads values with defaults. A dash opens a
 * key, with an optional value after the first '='; arguments without a dash that follow are
 * appended to that key's value. The typed get overloads all go through the string overload and
 * convert its text, so a value that does not parse throws.
 */
using System;
using System.Collections.Generic;

namespace DalbeMex.application {
    public class CommandLineParser {

        public Dictionary<string, string> Arguments { get; private set; }

        public CommandLineParser() {
            // The program path that GetCommandLineArgs puts first is skipped, because no key is
            // open yet.
            Arguments = parseCommandLineArgs(Environment.GetCommandLineArgs());
        }

        public CommandLineParser(string[] args) {
            Arguments = parseCommandLineArgs(args);
        }

        public int get(string key, int defaultvalue = 0) {
            return Convert.ToInt32(get(key, defaultvalue.ToString()));
        }

        public long get(string key, long defaultvalue = 0L) {
            return Convert.ToInt64(get(key, defaultvalue.ToString()));
        }

        public double get(string key, double defaultvalue = 0d) {
            return Convert.ToDouble(get(key, defaultvalue.ToString()));
        }

        public bool get(string key, bool defaultvalue = false) {
            // Only the exact text "true" counts; "True" or "1" give false.
            return get(key, (defaultvalue ? "true" : "false")) == "true";
        }

        public string get(string key, string defaultvalue = "") {
            if (Arguments.ContainsKey(key)) {
                return Arguments[key];
            }
            return defaultvalue;
        }

        public bool containsKey(string key) {
            return Arguments.ContainsKey(key);
        }

        public bool containsValue(string key) {
            return Arguments.ContainsKey(key) && !String.IsNullOrEmpty(Arguments[key]);
        }

        public static Dictionary<string, string> parseCommandLineArgs(string[] args) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            String key = null;
            String value = null;

            foreach (String arg in args) {
                if (arg.StartsWith("-")) {
                    if (key != null) {
                        parameters[key] = value;
                    }

                    var keyValues = arg.Substring(1).Split(new[] { '=' }, 2);

                    key = keyValues[0];
                    value = keyValues.Length > 1 ? keyValues[1] : String.Empty;

                } else if (key != null) {

                    // The arguments "-name=a", "b" yield "a b"; without '=', "-x", "y" yields " y"
                    // with a leading space. A repeated key keeps its last value.
                    value = $"{value} {arg}";

                }
            }

            if (key != null) {
                parameters[key] = value;
            }

            return parameters;
        }
    }
}
