/*
 * Turns the properties that Reflecting.GetProps returns for a type into PropValue name/text pairs,
 * and builds a new object back from such pairs. The static readers convert each property by its
 * declared type, and they differ in which types they handle and in whether empty values are
 * dropped or replaced. The instance readers also filter by length and reuse a property list cached
 * in the instance. GetInstance is the reverse path: it parses each pair's text by the target
 * property's type and stops at the first integer property whose parse gives -1.
 */
using refSql.Cl;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace refSql {
    public class ReflectingPropValue {
        /// <summary>
        /// Cached property list for the instance methods. It is filled from the first T they see,
        /// or by SetListProp, and then reused as is, so one instance should serve a single T.
        /// </summary>
        List<PropertyInfo> _listProp; 
        public void SetListProp<T>() {
            _listProp = Reflecting.GetProps<T>();
        }

        /// <summary>
        /// Empty or null values are kept as the literal text NULL instead of being dropped, e.g. an
        /// int? holding null yields Value "NULL".
        /// </summary>
        public static List<PropValue> GetListPropValueWithNull<T>(T t) {
            List<PropValue> listRes = GetListPropValue(t, true, "NULL");
            return listRes;
        }


        /// <summary>
        /// Handles only string, int, int?, decimal?, bool and Guid properties, and leaves
        /// properties of any other type out. Properties of these types are always added, even when
        /// their text is empty or null.
        /// </summary>
        public static List<PropValue> GetListPropValueNoObject<T>(T t, bool isSetNull = false) {
            List<PropertyInfo> listProp = Reflecting.GetProps<T>();
            var listPropValue = new List<PropValue>();
            foreach(var prop in listProp) {
                var propName = prop.Name;

                object val = prop.GetValue(t, null);
                string str = "";
                if(prop.PropertyType == typeof(string)) {
                    // A null string property is added with a null Value.
                    str = (string)val;
                    listPropValue.Add(new PropValue {
                        Prop = propName,
                        Value = str
                    });
                } else if(prop.PropertyType == typeof(int)) {
                    int t1 = (int)val;
                    str = t1.ToString();
                    listPropValue.Add(new PropValue {
                        Prop = propName,
                        Value = str
                    });
                } else if(prop.PropertyType == typeof(int?)) {
                    int? t1 = (int?)val;
                    // A null int? converts to an empty string, not null.
                    str = t1.ToString();
                    listPropValue.Add(new PropValue {
                        Prop = propName,
                        Value = str
                    });
                } else if(prop.PropertyType == typeof(decimal?)) {
                    decimal? t1 = (decimal?)val;
                    string re = t1.ToString();
                    // Decimal text is normalized to a dot separator, e.g. 1,5 in a comma culture
                    // becomes 1.5; there is no grouping to clash with, because the default decimal
                    // format has none.
                    string decSep = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    if(decSep == ",")
                        re = re.Replace(",", ".");
                    str = re;
                    listPropValue.Add(new PropValue {
                        Prop = propName,
                        Value = str
                    });
                } else if(prop.PropertyType == typeof(bool)) {
                    // Booleans become "1" or "0", which GetInstance reads back as true and false.
                    str = (bool)val ? "1" : "0";
                    listPropValue.Add(new PropValue {
                        Prop = propName,
                        Value = str
                    });
               } else if(prop.PropertyType == typeof(Guid)) {
                    str = val.ToString();
                    listPropValue.Add(new PropValue {
                        Prop = propName,
                        Value = str
                    });
                }
            }

            return listPropValue;
        }

        /// <summary>
        /// Empty or null values are dropped unless isSetNull is true, in which case they appear
        /// with an empty Value.
        /// </summary>
        public static List<PropValue> GetListPropValue<T>(T t, bool isSetNull = false) {
            List<PropValue> listRes = GetListPropValue(t, isSetNull, "");
            return listRes;
        }

        /// <summary>
        /// Shared worker for both public wrappers; nullVal is the text stored for an empty value
        /// when isSetNull is set.
        /// </summary>
        static List<PropValue> GetListPropValue<T>(T t, bool isSetNull, string nullVal) {
            List<PropertyInfo> listProp = Reflecting.GetProps<T>();
            var listPropValue = new List<PropValue>();
            foreach(var prop in listProp) {
                var propName = prop.Name;

                object val = prop.GetValue(t, null);
                string str = "";

                if(prop.PropertyType == typeof(string)) {
                    str = (string)val;
                }

                if(prop.PropertyType == typeof(int)) {
                    int t1 = (int)val;
                    str = t1.ToString();
                }

                if(prop.PropertyType == typeof(int?)) {
                    int? t1 = (int?)val;
                    str = t1.ToString();
                }

                if(prop.PropertyType == typeof(decimal?)) {
                    decimal? t1 = (decimal?)val;
                    string re = t1.ToString();
                    string decSep = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    if(decSep == ",")
                        re = re.Replace(",", ".");
                    str = re;
                }

                // Dates are written in a format that DateTimeCl.GetDateTime reads back.
                if(val is DateTime) {
                    str = ((DateTime)val).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                }
                // Any type not converted above falls back to its default ToString, e.g. a bool
                // becomes "True", and a double uses the current culture's decimal separator.
                if(str == "" && val != null)
                    str = val.ToString();
                // A value counts as empty when its text is null or "", e.g. a null string or a
                // null int?; an int 0 gives "0" and is kept.
                if(!string.IsNullOrEmpty(str)) {
                    listPropValue.Add(new PropValue {
                        Prop = propName,
                        Value = str
                    });
                } else {
                    if(isSetNull) {
                        listPropValue.Add(new PropValue {
                            Prop = propName,
                            Value = nullVal
                        });
                    }
                }
            }
            return listPropValue;
        }


        /// <summary>
        /// Only string, int, bool, double and DateTime? properties are assigned. Properties of
        /// other types, and those without a matching pair, keep the values the constructor gave
        /// them.
        /// </summary>
        public static Tres<T> GetInstance<T>(List<PropValue> listPropValue) {
            List<PropertyInfo> listProp = Reflecting.GetProps<T>();
            Tres<T> res = new Tres<T>();

            // T must have a public parameterless constructor.
            T instance = (T)Activator.CreateInstance(typeof(T));
            foreach(var prop in listProp) {
                // Pairs are matched by exact, case-sensitive name, and the first pair wins when a
                // name repeats.
                var propValue = listPropValue.FirstOrDefault(x => x.Prop == prop.Name);
                if(propValue == null)
                    continue;
                // A null Value leaves the property untouched.
                if(propValue.Value == null) {
                    continue;
                }
                string pval = propValue.Value ?? "";
                if(prop.PropertyType == typeof(string)) {
                    prop.SetValue(instance, pval, null);
                } else if(prop.PropertyType == typeof(int)) {
                    // -1 is the fallback passed to the parser, so any result of -1 is treated as
                    // failure. Err is then set, Ti is left unset, and properties already assigned
                    // are discarded with the instance.
                    int propInt = Parsing.GetIntFromString(pval, -1);
                    if(propInt == -1) {
                        res.Err = string.Format("[{0}] should be number : {1}", prop.Name, pval);
                        return res;
                    }
                    prop.SetValue(instance, propInt, null);
                } else if(prop.PropertyType == typeof(bool)) {
                    // Only "1" or any casing of "true" sets true; any other text leaves the
                    // property as constructed.
                    if(pval == "1" || pval.ToLower() == "true") {
                        prop.SetValue(instance, true, null);
                    }
                } else if(prop.PropertyType == typeof(double)) {
                    double? d1 = Parsing.GetDoubleFromStr(pval);
                    prop.SetValue(instance, d1, null);
                } else if(prop.PropertyType == typeof(DateTime?)) {
                    DateTime? d1 = DateTimeCl.GetDateTime(pval);
                    prop.SetValue(instance, d1, null);
                }
            }

            // Ti is set only when every int property parsed; Err stays null on success.
            res.Ti = instance;

            return res;
        }


        /// <summary>
        /// Handles string, int, int? and decimal? like the worker above, but keeps only texts
        /// longer than two characters, e.g. int 42 gives "42" and is dropped while 123 is kept;
        /// nothing is replaced by a null marker.
        /// </summary>
        public List<PropValue> GetListPropValueMoreThanTwo<T>(T t) {
            if(_listProp == null) _listProp = Reflecting.GetProps<T>();
            List<PropertyInfo> listProp = _listProp;
            var listPropValue = new List<PropValue>();
            foreach(var prop in listProp) {
                var propName = prop.Name;

                object val = prop.GetValue(t, null);
                string str = "";

                if(prop.PropertyType == typeof(string)) {
                    str = (string)val;
                }

                if(prop.PropertyType == typeof(int)) {
                    int t1 = (int)val;
                    str = t1.ToString();
                }

                if(prop.PropertyType == typeof(int?)) {
                    int? t1 = (int?)val;
                    str = t1.ToString();
                }

                if(prop.PropertyType == typeof(decimal?)) {
                    decimal? t1 = (decimal?)val;
                    string re = t1.ToString();
                    string decSep = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    if(decSep == ",")
                        re = re.Replace(",", ".");
                    str = re;
                }
                if(!string.IsNullOrEmpty(str) && str.Length > 2) listPropValue.Add(new PropValue { Prop = propName, Value = str });
            }
            return listPropValue;
        }

        /// <summary>
        /// listExcluded must not be null and is compared by exact, case-sensitive name. String
        /// values of three or more characters whose property is not excluded are kept.
        /// </summary>
        public List<PropValue> GetListPropValueMoreThanTwoStringOnly<T>(T t, List<string> listExcluded) {
            if(_listProp == null) _listProp = Reflecting.GetProps<T>();
            List<PropertyInfo> listProp = _listProp;
            var listPropValue = new List<PropValue>();
            foreach(var prop in listProp) {
                var propName = prop.Name;

                object val = prop.GetValue(t, null);
                string str = "";

                if(prop.PropertyType == typeof(string)) {
                    str = (string)val;
                }

                if(!string.IsNullOrEmpty(str) && str.Length > 2 && listExcluded.All(x => x != propName))
                    listPropValue.Add(new PropValue { Prop = propName, Value = str });
            }
            return listPropValue;
        }

    }
}
