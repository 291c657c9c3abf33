/*
 * Reads and writes the public fields and properties of a configuration object by reflection, using
 * dotted paths such as channels.0.gain. analyse, info and search build these paths the same way,
 * so their keys line up. info turns const fields named TYPE_, SIZE_, VALUES_, MIN_ or MAX_
 * followed by a member name into per-value descriptions, and at the top level adds the values
 * produced by every set...Values method. export and import move the flat analyse dictionary to and
 * from name = value lines, and import then fills unread values from a setDefaultValues instance.
 * The typed getters and setters all resolve their path through search.
 */
using BrameLix.convert;
using BrameLix.data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace BrameLix.reflection
{
    /// <summary>
    /// Holds only static members and keeps no state between calls; every result depends only on the
    /// object passed in.
    /// </summary>
    public class ReflectionHelper
    {
        /// <summary>
        /// Collects the public const fields of the type and its base types whose declared type is
        /// exactly T, keyed by field name. Because the match is exact, a const declared as int is
        /// not returned when T is long, so the MIN_, MAX_ and SIZE_ constants read by info must be
        /// declared long to take effect. Static readonly fields are not literals and are excluded.
        /// </summary>
        private static Dictionary<string, T> getConstants<T>(Type type)
        {
            Dictionary<string, T> fields = new Dictionary<string, T>();

            foreach (var fi in type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).Where(fi =>
        fi.IsLiteral && !fi.IsInitOnly && fi.FieldType == typeof(T)).ToArray())
            {
                fields.Add(fi.Name, (T)fi.GetRawConstantValue());
            }

            return fields;
        }

        /// <summary>
        /// Finds every void method without parameters, public or not, static or instance, whose
        /// name starts with set and ends with Values, and turns it into a default set name by
        /// dropping both affixes and lowering the first letter: setFactoryValues gives factory,
        /// setDefaultValues gives default. The order follows GetMethods, which does not promise any particular order.
        /// </summary>
        public static String[] getDefaultNames(Object ana) // list of possible values
        {
            MethodInfo[] methods = ana.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).Where(m =>
            m.ReturnType == typeof(void) && m.GetParameters().Length == 0 && m.Name.StartsWith("set") && m.Name.EndsWith("Values")).ToArray();

            String[] result = new string[methods.Length];

            int i = 0;
            foreach (var mi in methods)
            {
                // Substring starts after the first letter at index 3, and its length is the full
                // length less the 3-letter prefix, that first letter and the 6-letter suffix. For
                // setFactoryValues, length 16, it takes 6 characters, actory. A name with nothing
                // between set and Values gives a negative length, and Substring throws.
                result[i] = char.ToLower(mi.Name[3]) + mi.Name.Substring(4, mi.Name.Length - 4 - 6);
                i++;
            }

            return result;
        }

        /// <summary>
        /// Builds the description of every simple value reachable from ana, keyed by the same
        /// dotted names analyse produces. Arrays and nested class instances are described by
        /// recursive calls with an extended prefix, and their entries are copied up. A value gets
        /// an entry only when the class declaring it has a string const TYPE_ plus the member name.
        /// The empty prefix marks the top-level call, the only one that lists default names and
        /// builds defaults. Every array and nested object must be non-null, because the recursion
        /// calls Length or GetType on it.
        /// </summary>
        public static ReflectionInfo info(Object ana, String prefix = "") // creates the ReflectionInfo object
        {
            var result = new ReflectionInfo(ana);
            result.ClassName = ana.GetType().FullName;
            result.Attributes = new Dictionary<string, DataInfoAttribute>();

            Type type = ana.GetType();
            
            // The constants come from the runtime type of the object now being described, so a
            // nested class must declare its own TYPE_, MIN_ and other constants for its own
            // members.
            Dictionary<string, long> lconstants = getConstants<long>(type);
            Dictionary<string, string> sconstants = getConstants<string>(type);

            // Only the names are listed here. The values are filled in at the end, after every
            // attribute exists, because the defaults loop looks each one up by key.
            if (prefix == "")
            {
                // we are on the top level so we list the possible values
                result.DefaultNames = new List<string>();
                result.DefaultNames.AddRange(getDefaultNames(ana)); /// lekérdezi a lehetséges defaultokat
            }

            // GetFields with no flags returns public instance and static fields. The IsStatic
            // check drops the static ones, which include the TYPE_ and other constants themselves.
            foreach (var field in type.GetFields())
            {
                Type fieldType = field.FieldType;

                if (field.IsStatic == false) // only not static fields
                {
                    if (fieldType.IsArray)
                    {
                        // array
                        var fieldArray = (Array)field.GetValue(ana);
                        for (int i = 0; i < fieldArray.Length; i++)
                        {
                            // Each element gets a path segment equal to its index, so the first
                            // element of a channels array is described under channels.0. The
                            // indexer assignment lets a later entry overwrite an earlier one with
                            // the same key instead of throwing.
                            info(fieldArray.GetValue(i), prefix + "." + field.Name + "." + i).Attributes.ToList().ForEach(kvp =>
                            {
                                result.Attributes[kvp.Key] = kvp.Value;
                            });
                        }
                    }
                    else if (fieldType.IsClass && fieldType.FullName != "System.String")
                    {
                        // object
                        info(field.GetValue(ana), prefix + "." + field.Name).Attributes.ToList().ForEach(kvp =>
                        {
                            result.Attributes[kvp.Key] = kvp.Value;
                        });
                    }
                    else
                    {
                        // simple
                        string name = prefix + "." + field.Name;
                        // Trimming dots removes the leading dot that a top-level name gets from
                        // the empty prefix: .gain becomes gain, while a nested name such as
                        // channels.0.gain is unchanged.
                        name = name.Trim(new char[] { '.' });

                        // A member without a TYPE_ constant gets no description at all, even
                        // though analyse still reports its value.
                        if (sconstants.ContainsKey("TYPE_" + field.Name))
                        {
                            string typeName = sconstants["TYPE_" + field.Name];
                            DataInfoAttribute attribute = null;

                            // The switch compares the lowered type text, but the Type stored below
                            // keeps the constant's original spelling. Any text other than string
                            // or bool is treated as a number type.
                            switch (typeName.ToLower())
                            {
                                case "string":
                                    // A string member without a SIZE_ constant leaves attribute
                                    // null and so gets no entry.
                                    if (lconstants.ContainsKey("SIZE_" + field.Name))
                                    {
                                        attribute = new DataInfoStringAttribute();
                                        ((DataInfoStringAttribute)attribute).Size = lconstants["SIZE_" + field.Name];
                                    }
                                    break;

                                case "bool":
                                    attribute = new DataInfoBoolAttribute();
                                    break;

                                default:
                                    attribute = new DataInfoNumberAttribute();
                                    // A VALUES_ list takes the place of a range. A member with
                                    // both a VALUES_ constant and MIN_ or MAX_ constants gets only
                                    // the list.
                                    if (sconstants.ContainsKey("VALUES_" + field.Name))
                                    {
                                        DataInfoValuesConstraint constraint = new DataInfoValuesConstraint();
                                        constraint.Values = ReflectionHelper.parseValues(sconstants["VALUES_" + field.Name]);
                                        ((DataInfoNumberAttribute)attribute).Constraint = constraint;
                                    }
                                    else
                                    {
                                        long DMin = 0;

                                        if (lconstants.ContainsKey("MIN_" + field.Name))
                                        {
                                            DMin = lconstants["MIN_" + field.Name];
                                        }
                                        else
                                        {
                                            // Without a MIN_ constant, the bound comes from
                                            // NumberConvert for the TYPE_ text, and the maximum
                                            // below works the same way, so each bound can be
                                            // overridden on its own.
                                            DMin = NumberConvert.getMinValueForDataType(sconstants["TYPE_" + field.Name]);
                                        }

                                        long DMax = 0;

                                        if (lconstants.ContainsKey("MAX_" + field.Name))
                                        {
                                            DMax = lconstants["MAX_" + field.Name];
                                        }
                                        else
                                        {
                                            DMax = NumberConvert.getMaxValueForDataType(sconstants["TYPE_" + field.Name]);
                                        }

                                        DataInfoRangeConstraint constraint = new DataInfoRangeConstraint();
                                        constraint.Max = DMax;
                                        constraint.Min = DMin;
                                        ((DataInfoNumberAttribute)attribute).Constraint = constraint;
                                    }
                                    break;
                            }


                            if (attribute != null)
                            {
                                attribute.Name = name;
                                attribute.Type = sconstants["TYPE_" + field.Name];
                                // Add, unlike the indexer used for nested entries, throws if the
                                // same key is already present.
                                result.Attributes.Add(name, attribute);
                            }
                        }
                    }
                }
            }

            // Properties go through the same steps as fields, so a described value may be declared
            // either way.
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                Type fieldType = property.PropertyType;

                if (fieldType.IsArray)
                {
                    // array
                    var fieldArray = (Array)property.GetValue(ana);
                    for (int i = 0; i < fieldArray.Length; i++)
                    {
                        // Element paths follow the same name.index scheme as for fields, and the
                        // nested entries are merged by key in the same way.
                        info(fieldArray.GetValue(i), prefix + "." + property.Name + "." + i).Attributes.ToList().ForEach(kvp =>
                        {
                            result.Attributes[kvp.Key] = kvp.Value;
                        });
                    }
                }
                else if (fieldType.IsClass && fieldType.FullName != "System.String")
                {
                    // object
                    info(property.GetValue(ana), prefix + "." + property.Name).Attributes.ToList().ForEach(kvp =>
                    {
                        result.Attributes[kvp.Key] = kvp.Value;
                    });
                }
                else
                {
                    // simple
                    string name = prefix + "." + property.Name;
                    name = name.Trim(new char[] { '.' });

                    // As for fields, only members that have a TYPE_ constant on the object's
                    // runtime type are described.
                    if (sconstants.ContainsKey("TYPE_" + property.Name))
                    {
                        string typeName = sconstants["TYPE_" + property.Name];
                        DataInfoAttribute attribute = null;

                        switch (typeName.ToLower())
                        {
                            case "string":
                                if (lconstants.ContainsKey("SIZE_" + property.Name))
                                {
                                    attribute = new DataInfoStringAttribute();
                                    ((DataInfoStringAttribute)attribute).Size = lconstants["SIZE_" + property.Name];
                                }
                                break;

                            case "bool":
                                attribute = new DataInfoBoolAttribute();
                                break;

                            default:
                                attribute = new DataInfoNumberAttribute();
                                if (sconstants.ContainsKey("VALUES_" + property.Name))
                                {
                                    DataInfoValuesConstraint constraint = new DataInfoValuesConstraint();
                                    constraint.Values = ReflectionHelper.parseValues(sconstants["VALUES_" + property.Name]);
                                    ((DataInfoNumberAttribute)attribute).Constraint = constraint;
                                }
                                else
                                {
                                    long DMin = 0;

                                    if (lconstants.ContainsKey("MIN_" + property.Name))
                                    {
                                        DMin = lconstants["MIN_" + property.Name];
                                    }
                                    else
                                    {
                                        DMin = NumberConvert.getMinValueForDataType(sconstants["TYPE_" + property.Name]);
                                    }

                                    long DMax = 0;

                                    if (lconstants.ContainsKey("MAX_" + property.Name))
                                    {
                                        DMax = lconstants["MAX_" + property.Name];
                                    }
                                    else
                                    {
                                        DMax = NumberConvert.getMaxValueForDataType(sconstants["TYPE_" + property.Name]);
                                    }

                                    DataInfoRangeConstraint constraint = new DataInfoRangeConstraint();
                                    constraint.Max = DMax;
                                    constraint.Min = DMin;
                                    ((DataInfoNumberAttribute)attribute).Constraint = constraint;
                                }
                                break;
                        }

                        if (attribute != null)
                        {
                            attribute.Name = name;
                            attribute.Type = sconstants["TYPE_" + property.Name];
                            result.Attributes.Add(name, attribute);
                        }
                    }
                }
            }

            // Each default set is built on its own fresh instance from the parameterless
            // constructor. As a result, one set's method never sees values left by another set or
            // by ana itself.
            if (prefix == "")
            {
                // we are on the top level so we build the defaults
                foreach (string defName in result.DefaultNames)
                {
                    // Rebuilds the method name from the default name, which reverses
                    // getDefaultNames: factory gives setFactoryValues. This lookup finds the same
                    // methods, public or not, static or instance, that getDefaultNames lists.
                    string methodName = "set" + defName.Substring(0, 1).ToUpper() + defName.Substring(1) + "Values";
                    Object analyseObject = Activator.CreateInstance(ana.GetType());
                    analyseObject.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance)?.Invoke(analyseObject, null);
                    
                    // analyse yields the same dotted keys as the attribute dictionary, so each
                    // value is matched to its description by key. A value whose looked-up
                    // description is none of the three attribute types is passed over by the type
                    // checks.
                    var defaultValues = analyse(analyseObject);
                    foreach(var kvp in defaultValues)
                    {
                        var attribInfo = result.getAttributeInfo(kvp.Key);
                        if (attribInfo is DataInfoBoolAttribute)
                            ((DataInfoBoolAttribute)attribInfo).Defaults.Add(defName, (bool)kvp.Value);

                        if (attribInfo is DataInfoNumberAttribute)
                        {
                            // analyse keeps int and long values boxed as they were declared, so
                            // the boxed type decides which cast unboxes it. Unboxing a boxed int
                            // directly as long would throw.
                            if (kvp.Value is int)
                            {
                                ((DataInfoNumberAttribute)attribInfo).Defaults.Add(defName, (int)kvp.Value);
                            }
                            else
                            {
                                ((DataInfoNumberAttribute)attribInfo).Defaults.Add(defName, (long)kvp.Value);
                            }
                        }

                        if (attribInfo is DataInfoStringAttribute)
                            ((DataInfoStringAttribute)attribInfo).Defaults.Add(defName, (string)kvp.Value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Expands a comma-separated list of numbers and inclusive ranges: 1,3-5 gives 1, 3, 4, 5.
        /// Every dash is read as a range separator, so negative numbers cannot be written: -5
        /// splits into an empty start and 5, and long.Parse throws. Whitespace around each number
        /// is accepted by long.Parse.
        /// </summary>
        public static List<long> parseValues(string input)
        {
            List<long> result = new List<long>();

            foreach(var part in input.Split(new char[] { ',' }))
            {
                if (part.Contains("-"))
                {
                    var sub = part.Split(new char[] { '-' });
                    
                    // Both ends are parsed once before the loop, and both are included: 3-5 adds
                    // 3, 4 and 5. A range whose start exceeds its end, such as 5-3, adds nothing.
                    for(long i = long.Parse(sub[0]), end = long.Parse(sub[1]); i <= end; i++)
                        result.Add(i);
                }
                else
                {
                    result.Add(long.Parse(part));
                }
            }

            return result;
        }

        /// <summary>
        /// Compresses numbers into the text parseValues reads, joining each run that rises by
        /// exactly one into a start-end range: 1,2,3,5,7,8 gives 1-3,5,7-8. The list is not sorted
        /// first, so only runs that are already consecutive in list order merge: 3,1,2 gives 3,1-2.
        /// A null or empty list gives an empty string.
        /// </summary>
        public static string generateValuesString(List<long> numbers)
        {
            if (numbers == null || numbers.Count == 0)
            {
                return string.Empty;
            }

            List<string> parts = new List<string>();
            long start = numbers[0];
            long end = numbers[0];

            for (int i = 1; i < numbers.Count; i++)
            {
                // A number continues the current run only if it is exactly one above the run's
                // last number. A repeat such as 2,2 closes the run and starts a new one, giving
                // 2,2.
                if (numbers[i] == end + 1)
                {
                    end = numbers[i];
                }
                else
                {
                    if (start == end)
                    {
                        parts.Add(start.ToString());
                    }
                    else
                    {
                        parts.Add(string.Format("{0}-{1}", start, end));
                    }

                    start = numbers[i];
                    end = numbers[i];
                }
            }

            // The last run is still open after the loop and is written here, so a single-element
            // list such as 7 gives 7.
            if (start == end)
            {
                parts.Add(start.ToString());
            }
            else
            {
                parts.Add(string.Format("{0}-{1}", start, end));
            }

            return string.Join(",", parts);
        }

        /// <summary>
        /// Writes one name = value line per entry of analyse, each ended by a line feed. Strings
        /// are wrapped in double quotes without escaping, booleans are written true or false and
        /// long and int values as digits. import reads this format back.
        /// </summary>
        public static string export(Object data, string prefix = "") // exports object to a string in the "name = value" format
        {
            StringBuilder builder = new StringBuilder();

            foreach (var kvp in analyse(data, prefix))
            {
                if (kvp.Value is string) builder.Append(kvp.Key + " = \"" + kvp.Value.ToString() + "\"\n");
                if (kvp.Value is Boolean) builder.Append(kvp.Key + " = " + ((bool)kvp.Value ? "true" : "false") + "\n");
                if (kvp.Value is long || kvp.Value is int) builder.Append(kvp.Key + " = " + kvp.Value.ToString() + "\n");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Writes the numeric form of the values: booleans as 1 or 0 when convertBool is set, and
        /// long and int values as digits. Strings produce no line. With convertBool false, booleans
        /// are left out as well.
        /// </summary>
        public static string exportLong(Object data, bool convertBool = true, string prefix = "") // exports object to a string with longs
        {
            StringBuilder builder = new StringBuilder();

            foreach (var kvp in analyse(data, prefix))
            {
                if ((kvp.Value is bool) & convertBool) builder.Append(kvp.Key + " = " + ((bool)kvp.Value ? "1" : "0") + "\n");
                if (kvp.Value is long || kvp.Value is int) builder.Append(kvp.Key + " = " + kvp.Value.ToString() + "\n");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Imports data in the "name = value" format to an object. True and false are transformed to 1 and 0 respectively.
        /// </summary>
        /// <param name="data">The object to import on.</param>
        /// <param name="importData">The data.</param>
        /// <param name="defaults">The defaults. Normally can stay null and the method builds the defaults but can be passed to speed it up since this is a heavy task.</param>
        /// <returns>The result of the import.</returns>
        public static ReflectionImportResult import(object data, string importData, object defaults = null)
        {
            // During the loop, each line's name lands in exactly one of Loaded, Errors or Unknown.
            // Missing and DefaultsAvailable are settled after the loop from the defaults object.
            ReflectionImportResult result = new ReflectionImportResult();
            result.DefaultsAvailable = false;

            result.Loaded = new List<string>();
            result.Missing = new List<string>();
            result.Unknown = new List<string>();
            result.Errors = new List<string>();

            // Empty lines are dropped, and a line with no equals sign is ignored silently.
            // Splitting at the first equals sign only lets a value contain further equals signs.
            // Trim also removes the carriage return that a CRLF line end leaves behind.
            foreach(var line in importData.Split(new char[] {'\n'}, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = line.Split(new char[] { '=' }, 2);
                if (parts.Length == 2)
                {
                    string attributeName = parts[0].Trim();
                    string value = parts[1].Trim();

                    // true and false are matched without regard to case. When the bool setter does
                    // not succeed, the name is retried as the number 1, or 0 for false below, so
                    // the word also loads an int or long member. The int literal binds to the long
                    // overload of setAttribute.
                    if (value.ToLower() == "true")
                    {
                        if (setAttribute(data, attributeName, true).Success)
                        {
                            result.Loaded.Add(attributeName);
                        }
                        else
                        {
                            var enumResult = setAttribute(data, attributeName, 1);
                            // A setter that threw and reported ERROR_SET_VALUE puts the name in
                            // Errors. Any other failure, such as a path that search cannot
                            // resolve, puts it in Unknown.
                            if (enumResult.Success)
                            {
                                result.Loaded.Add(attributeName);
                            }
                            else if (enumResult.ResultCode == ReflectionResultCode.ERROR_SET_VALUE)
                            {
                                result.Errors.Add(attributeName);
                            }
                            else
                            {
                                result.Unknown.Add(attributeName);
                            }
                        }
                    }
                    else if (value.ToLower() == "false")
                    {
                        if (setAttribute(data, attributeName, false).Success)
                        {
                            result.Loaded.Add(attributeName);
                        }
                        else
                        {
                            var enumResult = setAttribute(data, attributeName, 0);
                            if (enumResult.Success)
                            {
                                result.Loaded.Add(attributeName);
                            }
                            else if (enumResult.ResultCode == ReflectionResultCode.ERROR_SET_VALUE)
                            {
                                result.Errors.Add(attributeName);
                            }
                            else
                            {
                                result.Unknown.Add(attributeName);
                            }
                        }
                    }
                    else if (value.StartsWith("\""))
                    {
                         // Drops the first and last characters, which are taken to be the quotes:
                         // "abc" becomes abc. Nothing after the closing quote is checked, and a
                         // value made of a single quote character makes Substring throw out of
                         // import.
                         value = value.Substring(1, value.Length - 2);

                        var strResult = setAttribute(data, attributeName, value);
                        if (strResult.Success)
                        {
                            result.Loaded.Add(attributeName);
                        }
                        else if (strResult.ResultCode == ReflectionResultCode.ERROR_SET_VALUE)
                        {
                            result.Errors.Add(attributeName);
                        }
                        else
                        {
                            result.Unknown.Add(attributeName);
                        }
                    }
                    else
                    {
                        // Any other text must be an integer; a line that is none puts its name in
                        // Errors. The parsed long goes to the long overload, which narrows it when
                        // the target is an int.
                        long iValue;
                        if (!long.TryParse(value, out iValue))
                        {
                            result.Errors.Add(attributeName);
                            continue;
                        }

                        var numResult = setAttribute(data, attributeName, iValue);
                        if (numResult.Success)
                        {
                            result.Loaded.Add(attributeName);
                        }
                        else if (numResult.ResultCode == ReflectionResultCode.ERROR_SET_VALUE)
                        {
                            result.Errors.Add(attributeName);
                        }
                        else
                        {
                            result.Unknown.Add(attributeName);
                        }
                        
                    }
                }
            }

            if (defaults == null)
            {
                try
                {
                    // The defaults object is a fresh instance of data's runtime type on which
                    // setDefaultValues has run, so that type needs a parameterless constructor.
                    // Every exception here is swallowed, and defaults is then null, so the step
                    // below is skipped.
                    defaults = Activator.CreateInstance(data.GetType());

                    if (defaults != null)
                    {
                        // Found public or not, static or instance, as getDefaultNames lists it.
                        var method = defaults.GetType().GetMethod("setDefaultValues", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);

                        if (method != null)
                        {
                            method.Invoke(defaults, null);
                        }
                        else
                        {
                            throw new Exception("Method setDefaultValues not found");
                        }
                    }
                }
                catch
                {
                    defaults = null;
                }
            }

            if (defaults != null)
            {
                // Missing lists every name that the defaults object yields but no line loaded.
                // Names are compared case-sensitively, exactly as analyse builds them. A loaded
                // name that the defaults object does not yield is also added to Unknown while
                // staying in Loaded. This happens, for example, for a string member whose default
                // is null, since analyse leaves null strings out.
                var defaultsAnalyse = analyse(defaults);
                result.Missing = defaultsAnalyse.Keys.Except(result.Loaded).ToList();
                var wrongIdentifiers = result.Loaded.Except(defaultsAnalyse.Keys).ToList();
                result.Unknown.AddRange(wrongIdentifiers);
                result.DefaultsAvailable = true;
                
                // Each missing value is copied from the defaults object into data through the
                // setter for its boxed type, and a setter that does not succeed adds the name to
                // Errors. Example: importing gain = 5 into an object with members gain and enabled
                // loads gain, then copies enabled from the defaults.
                foreach (String missing in result.Missing)
                {
                    Object sub_data = defaultsAnalyse[missing];

                    if (sub_data is int)
                    {
                        // An int default goes through the long overload, which casts it back to
                        // int for an Int32 member.
                        if (!setAttribute(data, missing, (int)sub_data).Success)
                            result.Errors.Add(missing);
                    }

                    if (sub_data is long)
                    {
                        if (!setAttribute(data, missing, (long)sub_data).Success)
                            result.Errors.Add(missing);
                    }

                    if (sub_data is bool)
                    {
                        if (!setAttribute(data, missing, (bool)sub_data).Success)
                            result.Errors.Add(missing);
                    }

                    if (sub_data is string)
                    {
                        if (!setAttribute(data, missing, (string)sub_data).Success)
                            result.Errors.Add(missing);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Flattens ana into a dictionary from dotted path to value, keeping only int, long, bool
        /// and string values, boxed as declared. Arrays of those four element types give one entry
        /// per element under name.index, including null elements of a string array. Other arrays
        /// and nested class instances are flattened recursively with the path extended. Other value
        /// types, enums included, are left out, because a boxed enum is not an int. A null array or
        /// nested object makes the recursion throw, and a repeated key makes Add or ToDictionary
        /// throw.
        /// </summary>
        public static Dictionary<string, Object> analyse(Object ana, string prefix = "") // creates a simple dictionary containing the values
        {
            Dictionary<string, Object> result = new Dictionary<string, object>();

            Type type = ana.GetType();

            foreach (var field in type.GetFields())
            {
                Type fieldType = field.FieldType;

                if (field.IsStatic == false) // only not static fields
                {
                    if (fieldType.IsArray)
                    {
                        // array
                        var fieldArray = (Array)field.GetValue(ana);

                        if (fieldArray is int[])
                        {
                            int[] subIntArray = (int[])fieldArray;
                            for (int i = 0; i < subIntArray.Length; i++)
                            {
                                // Trimming removes the leading dot only at the top level: with an
                                // empty prefix, a member named values and index 0 give values.0.
                                result.Add((prefix + "." + field.Name + "." + i).Trim(new char[] { '.' }), subIntArray[i]);
                            }
                        }
                        else if (fieldArray is long[])
                        {
                            long[] subLongArray = (long[])fieldArray;
                            for (int i = 0; i < subLongArray.Length; i++)
                            {
                                result.Add((prefix + "." + field.Name + "." + i).Trim(new char[] { '.' }), subLongArray[i]);
                            }
                        }
                        else if (fieldArray is bool[])
                        {
                            bool[] subBoolArray = (bool[])fieldArray;
                            for (int i = 0; i < subBoolArray.Length; i++)
                            {
                                result.Add((prefix + "." + field.Name + "." + i).Trim(new char[] { '.' }), subBoolArray[i]);
                            }
                        }
                        else if (fieldArray is string[])
                        {
                            string[] subStringArray = (string[])fieldArray;
                            for (int i = 0; i < subStringArray.Length; i++)
                            {
                                result.Add((prefix + "." + field.Name + "." + i).Trim(new char[] { '.' }), subStringArray[i]);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < fieldArray.Length; i++)
                            {
                                var subArray = fieldArray.GetValue(i);
                                // Concat followed by ToDictionary builds a new dictionary for
                                // every element, and throws if a nested key already exists.
                                result = result.Concat(analyse(subArray, prefix + "." + field.Name + "." + i)).ToDictionary(e => e.Key, e => e.Value);
                            }
                        }
                    }
                    else if (fieldType.IsClass && fieldType.FullName != "System.String")
                    {
                        // object
                        result = result.Concat(analyse(field.GetValue(ana), prefix + "." + field.Name)).ToDictionary(e => e.Key, e => e.Value);
                    }
                    else
                    {
                        // simple
                        Object data = field.GetValue(ana);

                        // The is checks also skip a null string member, since a null reference
                        // matches no type.
                        if (data is int || data is long || data is bool || data is string)
                        {
                            string name = prefix + "." + field.Name;
                            name = name.Trim(new char[] { '.' });
                            result.Add(name, data);
                        }
                    }
                }
            }

            // Properties follow the same steps as fields. Each property's getter is run, so a
            // getter that throws stops the whole walk.
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                Type fieldType = property.PropertyType;

                if (fieldType.IsArray)
                {
                    // array
                    var fieldArray = (Array)property.GetValue(ana);

                    if (fieldArray is int[])
                    {
                        int[] subIntArray = (int[])fieldArray;
                        for (int i = 0; i < subIntArray.Length; i++)
                        {
                            result.Add((prefix + "." + property.Name + "." + i).Trim(new char[] { '.' }), subIntArray[i]);
                        }
                    }
                    else if (fieldArray is long[])
                    {
                        long[] subLongArray = (long[])fieldArray;
                        for (int i = 0; i < subLongArray.Length; i++)
                        {
                            result.Add((prefix + "." + property.Name + "." + i).Trim(new char[] { '.' }), subLongArray[i]);
                        }
                    }
                    else if (fieldArray is bool[])
                    {
                        bool[] subBoolArray = (bool[])fieldArray;
                        for (int i = 0; i < subBoolArray.Length; i++)
                        {
                            result.Add((prefix + "." + property.Name + "." + i).Trim(new char[] { '.' }), subBoolArray[i]);
                        }
                    }
                    else if (fieldArray is string[])
                    {
                        string[] subStringArray = (string[])fieldArray;
                        for (int i = 0; i < subStringArray.Length; i++)
                        {
                            result.Add((prefix + "." + property.Name + "." + i).Trim(new char[] { '.' }), subStringArray[i]);
                        }
                    }
                    else
                    {
                        // Elements of any other array type are flattened as objects under
                        // name.index, so each element must be non-null.
                        for (int i = 0; i < fieldArray.Length; i++)
                        {
                            var subArray = fieldArray.GetValue(i);
                            result = result.Concat(analyse(subArray, prefix + "." + property.Name + "." + i)).ToDictionary(e => e.Key, e => e.Value);
                        }
                    }
                }
                else if (fieldType.IsClass && fieldType.FullName != "System.String")
                {
                    // object
                    result = result.Concat(analyse(property.GetValue(ana), prefix + "." + property.Name)).ToDictionary(e => e.Key, e => e.Value);
                }
                else
                {
                    // simple
                    Object data = property.GetValue(ana);

                    if (data is int || data is long || data is bool || data is string)
                    {
                        string name = prefix + "." + property.Name;
                        name = name.Trim(new char[] { '.' });
                        result.Add(name, data);
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// Keeps the numeric view of analyse under the same dotted keys. Int values widen to long,
        /// booleans become 1 or 0, and strings are dropped.
        /// </summary>
        public static Dictionary<string, long> analyseLong(Object ana, string prefix = "") // createes a simple long dictionary containing the values
        { 
            Dictionary<string, long> result = new Dictionary<string, long>();

            foreach(var kvp in analyse(ana, prefix))
            {
                if (kvp.Value is int)
                {
                    result.Add(kvp.Key, (long)(int)kvp.Value);
                }
                else if (kvp.Value is long)
                {
                    result.Add(kvp.Key, (long)kvp.Value);
                }
                else if (kvp.Value is bool)
                {
                    result.Add(kvp.Key, ((bool)kvp.Value == true ? 1 : 0));
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps only the string entries of analyse. A null element of a string array fails the is
        /// check, so every value returned is non-null.
        /// </summary>
        public static Dictionary<string, string> analyseString(Object ana, string prefix = "")
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            foreach (var kvp in analyse(ana, prefix))
            {
                if (kvp.Value is string)
                {
                    result.Add(kvp.Key, (string)kvp.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Result of search: the object that holds the last segment of a path, together with the
        /// member found on it. When the last segment is an index into an array, Field and Property
        /// are null, Instance is the array itself and ArrayIndex holds the index. Otherwise
        /// ArrayIndex stays -1.
        /// </summary>
        public class ReflectionSearch
        {
            public Object Instance { get; set; } /// the object containing that attribute
            public FieldInfo Field { get; set; } /// the field if its a field
            public PropertyInfo Property { get; set; } /// the property if its a property
            public int ArrayIndex { get; set; } = -1;
        }

        /// <summary>
        /// Writes value to the Int32 or Int64 member, or the int[] or long[] slot, that the path
        /// names. A member of any other type is left untouched, with ResultCode OK and ResultType
        /// NOT_FOUND. A path search cannot resolve gives ERROR_NOT_FOUND. Any exception gives
        /// ERROR_SET_VALUE, whether it comes from search itself or from the write, such as an index
        /// past the array end or a property without a setter.
        /// </summary>
        public static ReflectionResult setAttribute(object obj, string attribute, long value)
        {
            ReflectionResult result = new ReflectionResult();
            result.ResultCode = ReflectionResultCode.OK;
            result.ResultType = ReflectionType.NOT_FOUND;

            try
            {
                ReflectionSearch search = ReflectionHelper.search(obj, attribute);
                if(search != null && search.Field != null)
                {
                    if (search.Field.FieldType.Name == "Int32")
                    {
                        // In an unchecked context the cast keeps the low 32 bits, so 4294967297
                        // stores 1. In a checked build it throws and ends in ERROR_SET_VALUE.
                        int iValue = (int)value;
                        search.Field.SetValue(search.Instance, iValue);
                        result.ResultType = ReflectionType.FIELD;
                    }
                    else if(search.Field.FieldType.Name == "Int64")
                    {
                        long lValue = value;
                        search.Field.SetValue(search.Instance, lValue);
                        result.ResultType = ReflectionType.FIELD;
                    }
                }
                else if (search != null && search.Property != null)
                {
                    if (search.Property.PropertyType.Name == "Int32")
                    {
                        int iValue = (int)value;
                        search.Property.SetValue(search.Instance, iValue);
                        result.ResultType = ReflectionType.PROPERTY;
                    }
                    else if(search.Property.PropertyType.Name == "Int64")
                    {
                        long lValue = value;
                        search.Property.SetValue(search.Instance, lValue);
                        result.ResultType = ReflectionType.PROPERTY;
                    }
                }
                else if(search != null && search.ArrayIndex >= 0)
                {
                    // Here Instance is the array itself, so the slot is written in place inside
                    // the object that holds the array.
                    if (search.Instance is int[])
                    {
                        ((int[])search.Instance)[search.ArrayIndex] = (int)value;
                        result.ResultType = ReflectionType.ARRAY;
                    }
                    else if(search.Instance is long[])
                    {
                        ((long[])search.Instance)[search.ArrayIndex] = value;
                        result.ResultType = ReflectionType.ARRAY;
                    }
                }
                else
                {
                    result.ResultCode = ReflectionResultCode.ERROR_NOT_FOUND;
                }
            }
            catch
            {
                result.ResultCode = ReflectionResultCode.ERROR_SET_VALUE;
            }
            
            return result;
        }

        /// <summary>
        /// Reads the int or long at the path as a long, widening an int. It returns null when the
        /// path does not resolve or the value has another type. No exception is caught here, so
        /// errors from search or an index past the array end reach the caller.
        /// </summary>
        public static long? getAttributeLong(Object obj, string attribute)
        {
            long? result = null;

            ReflectionSearch search = ReflectionHelper.search(obj, attribute);
            if (search != null && search.Field != null)
            {
                Object value = search.Field.GetValue(search.Instance);

                if (value is int)
                {
                    result = (long)(int)value;
                }
                else if(value is long)
                {
                    result = (long)value;
                }
            }

            if (search != null && search.Property != null)
            {
                Object value = search.Property.GetValue(search.Instance);

                if (value is int)
                {
                    result = (long)(int)value;
                }
                else if (value is long)
                {
                    result = (long)value;
                }
            }
            else if (search != null && search.ArrayIndex >= 0)
            {
                // Only int[] and long[] slots are read; arrays of any other element type give
                // null.
                if (search.Instance is int[])
                {
                    result = (long)((int[])search.Instance)[search.ArrayIndex];
                }
                else if (search.Instance is long[])
                {
                    result = ((long[])search.Instance)[search.ArrayIndex];
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the same lookup and result codes as the long overload, but writes only a member
        /// whose type is named String or a string[] slot. A null value is stored as given.
        /// </summary>
        public static ReflectionResult setAttribute(object obj, string attribute, string value)
        {
            ReflectionResult result = new ReflectionResult();
            result.ResultCode = ReflectionResultCode.OK;
            result.ResultType = ReflectionType.NOT_FOUND;

            try
            {
                ReflectionSearch search = ReflectionHelper.search(obj, attribute);
                if (search != null && search.Field != null)
                {
                    if (search.Field.FieldType.Name == "String")
                    {
                        search.Field.SetValue(search.Instance, value);
                        result.ResultType = ReflectionType.FIELD;
                    }
                }
                else if (search != null && search.Property != null)
                {
                    if (search.Property.PropertyType.Name == "String")
                    {
                        search.Property.SetValue(search.Instance, value);
                        result.ResultType = ReflectionType.PROPERTY;
                    }
                }
                else if (search != null && search.ArrayIndex >= 0)
                {
                    if (search.Instance is string[])
                    {
                        ((string[])search.Instance)[search.ArrayIndex] = value;
                        result.ResultType = ReflectionType.ARRAY;
                    }
                }
                else
                {
                    result.ResultCode = ReflectionResultCode.ERROR_NOT_FOUND;
                }
            }
            catch
            {
                result.ResultCode = ReflectionResultCode.ERROR_SET_VALUE;
            }
            
            return result;
        }

        /// <summary>
        /// Returns the string at the path, or null when the path does not resolve, the member is
        /// not a string, or the stored string is null; these cases cannot be told apart. Exceptions
        /// pass to the caller.
        /// </summary>
        public static string getAttributeString(object obj, string attribute)
        {
            string result = null;

            ReflectionSearch search = ReflectionHelper.search(obj, attribute);
            if (search != null && search.Field != null)
            {
                Object value = search.Field.GetValue(search.Instance);

                if (value is string)
                {
                    result = (string)value;
                }
            }
            else if (search != null && search.Property != null)
            {
                Object value = search.Property.GetValue(search.Instance);

                if (value is string)
                {
                    result = (string)value;
                }
            }
            else if (search != null && search.ArrayIndex >= 0)
            {
                if (search.Instance is string[])
                {
                    result = ((string[])search.Instance)[search.ArrayIndex];
                }
            }

            return result;
        }

        /// <summary>
        /// Writes a Boolean member or a bool[] slot found by search. A member of another type is
        /// left untouched with ResultType NOT_FOUND, a path search cannot resolve gives ERROR_NOT_FOUND,
        /// and exceptions give ERROR_SET_VALUE.
        /// </summary>
        public static ReflectionResult setAttribute(object obj, string attribute, bool value)
        {
            ReflectionResult result = new ReflectionResult();
            result.ResultCode = ReflectionResultCode.OK;
            result.ResultType = ReflectionType.NOT_FOUND;

            try
            {
                ReflectionSearch search = ReflectionHelper.search(obj, attribute);
                if (search != null && search.Field != null)
                {
                    if (search.Field.FieldType.Name == "Boolean")
                    {
                        search.Field.SetValue(search.Instance, value);
                        result.ResultType = ReflectionType.FIELD;
                    }
                }
                else if (search != null && search.Property != null)
                {
                    if (search.Property.PropertyType.Name == "Boolean")
                    {
                        search.Property.SetValue(search.Instance, value);
                        result.ResultType = ReflectionType.PROPERTY;
                    }
                }
                else if (search != null && search.ArrayIndex >= 0)
                {
                    if (search.Instance is bool[])
                    {
                        ((bool[])search.Instance)[search.ArrayIndex] = value;
                        result.ResultType = ReflectionType.ARRAY;
                    }
                }
                else
                {
                    result.ResultCode = ReflectionResultCode.ERROR_NOT_FOUND;
                }
            }
            catch
            {
                result.ResultCode = ReflectionResultCode.ERROR_SET_VALUE;
            }
            
            return result;
        }

        /// <summary>
        /// Returns the bool at the path, or null when the path does not resolve or the value is not
        /// a bool. A stored false therefore stays distinct from an absent value. Exceptions pass to
        /// the caller.
        /// </summary>
        public static bool? getAttributeBool(object obj, string attribute)
        {
            bool? result = null;

            ReflectionSearch search = ReflectionHelper.search(obj, attribute);
            if (search != null && search.Field != null)
            {
                Object value = search.Field.GetValue(search.Instance);

                if (value is bool)
                {
                    result = (bool)value;
                }
            }
            else if (search != null && search.Property != null)
            {
                Object value = search.Property.GetValue(search.Instance);

                if (value is bool)
                {
                    result = (bool)value;
                }
            }
            else if (search != null && search.ArrayIndex >= 0)
            {
                if (search.Instance is bool[])
                {
                    result = ((bool[])search.Instance)[search.ArrayIndex];
                }
            }

            return result;
        }

        /// <summary>
        /// Walks a dotted path from obj. Each segment before the last picks a public field, or
        /// failing that a public property, of the current object, or an element by position when
        /// the current value is an array. The last segment is then looked up as a field or property
        /// on the object reached, or read as an index when that object is an array. It returns null
        /// when a segment names no member, an intermediate value is null, or the path ends in a
        /// dot.
        /// </summary>
        public static ReflectionSearch search(Object obj, String attribute)
        {
            ReflectionSearch result = null;

            var type = obj.GetType();
            FieldInfo field = null;
            PropertyInfo property = null;

            // The loop stops at the last segment, the one without a dot, or once type or obj has
            // become null. obj itself must be non-null, since GetType is called on it before the
            // loop.
            while (attribute.Contains('.') && type != null && obj != null)
            {
                // For channels.0.gain, the first pass takes channels and leaves 0.gain, and the
                // second takes 0 and leaves gain, which is handled after the loop.
                string attributeName = attribute.Substring(0, attribute.IndexOf("."));
                attribute = attribute.Substring(attributeName.Length + 1);

                if (type.IsArray == false)
                {
                    field = type.GetField(attributeName);
                    if (field != null)
                    {
                        type = field.FieldType;
                        obj = field.GetValue(obj);
                    }
                    else
                    {
                        property = type.GetProperty(attributeName);
                        if (property != null)
                        {
                            type = property.PropertyType;
                            obj = property.GetValue(obj);
                        }
                        else
                        {
                            // Setting both to null ends the loop, and the check after it then
                            // returns null.
                            type = null;
                            obj = null;
                        }
                    }
                }
                else
                {
                    // An array segment must be numeric, or Convert.ToInt32 throws out of search.
                    // The array is walked by enumeration up to that position, and the element's
                    // runtime type is used for the next lookup, so a derived element exposes its
                    // own members.
                    int iAttributeName = Convert.ToInt32(attributeName);
                    if (obj is IEnumerable enm)
                    {
                        int index = 0;

                        foreach (var child in enm)
                        {
                            if (index == iAttributeName)
                            {
                                type = child.GetType();
                                obj = child;
                                break;
                            }

                            index++;
                        }
                    }
                }
            }

            // A path ending in an array index, such as values.2 on an int[] member, reaches here
            // with the array as obj and 2 as attribute. Since the array type has no field or
            // property of that name, the text is read as the index.
            if (attribute != "" && type != null && obj != null)
            {
                result = new ReflectionSearch();
                result.Field = type.GetField(attribute);
                result.Property = type.GetProperty(attribute);
                result.Instance = obj;

                if (result.Field == null && result.Property == null && type.IsArray)
                {
                    try
                    {
                        result.ArrayIndex = Convert.ToInt32(attribute);
                    }
                    catch
                    {
                        // The original exception is replaced, so callers see only this message.
                        // setAttribute turns it into ERROR_SET_VALUE, while the getters pass it
                        // on.
                        throw new Exception("Array index not parsable: " + attribute);
                    }
                }
            }

            return result;
        }
    }
}
