/*
 * Reads, writes, copies, compares and sorts objects by property or field name at run time. Almost
 * every method enumerates the public properties or fields of the generic type argument through
 * typeof(T), not of the instance's runtime type, and matches names exactly unless it says
 * otherwise. A property list from GetProps can be passed to the GetPropertyValue and SetPropValue
 * overloads, so one list serves many calls. Text is converted to typed values through the Parsing
 * and DateTimeCl helpers. Sorting builds a Queryable call expression and then refills the caller's
 * collection in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Linq;

namespace refSql
{
    /// <summary>
    /// The two property lists are the only instance state; the public helpers are static and never
    /// read them.
    /// </summary>
    public class Reflecting
    {
        /// <summary>
        /// Backs ListPropFrom and holds every public property of the source type once
        /// SetListPropertyFrom has run.
        /// </summary>
        private List<PropertyInfo> _listPropFrom;
        /// <summary>
        /// Backs ListPropTo and holds only those target properties whose names also appear in the
        /// source list.
        /// </summary>
        private List<PropertyInfo> _listPropTo;
        public List<PropertyInfo> ListPropFrom
        {
            get { return _listPropFrom; }
            set { _listPropFrom = value; }
        }
        public List<PropertyInfo> ListPropTo
        {
            get { return _listPropTo; }
            set { _listPropTo = value; }
        }

        /// <summary>
        /// Resets every public property of T on t: a new empty list for List&lt;X&gt;, "" for
        /// string, a new random Guid for Guid, and otherwise Activator.CreateInstance of the
        /// property type. That gives zero for plain value types and null for a nullable type such
        /// as int?, and a class needs a public parameterless constructor.
        /// </summary>
        public static void ConstructorInitValWeb<T>(T t)
        {
            var props = typeof(T).GetProperties();
            foreach (var p in props)
            {
                var propType = p.PropertyType;
                // Only a closed List<X> matches here; any other collection type goes to the final
                // branch.
                if (propType.IsGenericType && propType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var genericType = typeof(List<>);

                    var typeArgs = p.PropertyType.GetGenericArguments();
                    // Rebuilding List<> with the property's own type argument gives exactly the
                    // property type, for example List<int> for a List<int> property.
                    var combinedType = genericType.MakeGenericType(typeArgs);

                    var newinstance = Activator.CreateInstance(combinedType);
                    p.SetValue(t, newinstance, null);
                }

                else if (p.PropertyType == typeof(string))
                {
                    p.SetValue(t, "", null);
                }
                else if (p.PropertyType == typeof(Guid))
                {
                    p.SetValue(t, Guid.NewGuid(), null);
                }
                else
                {
                    var value = Activator.CreateInstance(p.PropertyType);
                    p.SetValue(t, value, null);
                }
            }
        }
        /// <summary>
        /// Compares the member name taken from a selector such as x =&gt; x.Id with name, using
        /// IsEqualIgnoreCase.
        /// </summary>
        public static bool IsPropertyName<T>(Expression<Func<T, int>> expression, string name)
        {

            var ret = GetPropertyName(expression);
            return ret.IsEqualIgnoreCase(name);
        }
        public static bool IsPropertyName<T>(Expression<Func<T, string>> expression, string name)
        {

            var ret = GetPropertyName(expression);
            return ret.IsEqualIgnoreCase(name);
        }
        /// <summary>
        /// Returns the member name only when the lambda body is a direct member access, so x =&gt;
        /// x.Count gives "Count". Any other body, such as x =&gt; x.Count + 1 or a converted
        /// member, gives "".
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T, int>> expression)
        {
            var body = expression.Body as MemberExpression;
            if (body != null) return body.Member.Name;
            return "";
        }
        public static string GetPropertyName<T>(Expression<Func<T, string>> expression)
        {
            var body = expression.Body as MemberExpression;
            if (body != null) return body.Member.Name;
            return "";

        }
        /// <summary>
        /// Writes "" only to string properties that have a setter and leaves all other properties
        /// as they are.
        /// </summary>
        public static void SetInitStrEmpty<T>(T t)
        {
            var list = typeof(T).GetProperties().ToList();
            var listString = list.Where(x => x.PropertyType == typeof(string)).ToList();
            foreach (var f in listString)
            {
                if (f.CanWrite) f.SetValue(t, "", null);
            }
        }

        /// <summary>
        /// The fields come from T and the properties from TE. Each field is read from instanceTo and
        /// written to the property of te with the same name. The name match is case-sensitive, and
        /// the field and property types must be exactly equal.
        /// </summary>
        public static void CopyToInstanceFromTo<T, TE>(T instanceTo, TE te)
        {
            var list = typeof(TE).GetProperties().ToList();
            var fields = typeof(T).GetFields().ToList();
            foreach (var field in fields)
            {
                var name = field.Name;
                var prop = list.FirstOrDefault(x => x.Name == name);
                // A field and a property with matching names are still skipped when their types
                // differ even slightly, for example an int field and an int? property.
                if (prop != null && field.FieldType == prop.PropertyType) prop.SetValue(te, field.GetValue(instanceTo), null);

            }
        }
        /// <summary>
        /// Does the reverse of CopyToInstanceFromTo: te's fields (type TE) fill the same-named
        /// properties of instanceTo (type T), with the same exact name and type matching.
        /// </summary>
        public static void CopyToInstance<T, TE>(T instanceTo, TE te)
        {
            var list = typeof(T).GetProperties().ToList();
            var fields = typeof(TE).GetFields().ToList();
            foreach (var field in fields)
            {
                var name = field.Name;
                var prop = list.FirstOrDefault(x => x.Name == name);
                if (prop != null && field.FieldType == prop.PropertyType) prop.SetValue(instanceTo, field.GetValue(te), null);

            }
        }


        /// <summary>
        /// Reads each field of TE with a null target, so the values come from static fields such as
        /// constants; there is no source instance.
        /// </summary>
        public static void CopyToInstance<T, TE>(T instanceTo)
        {
            var list = typeof(T).GetProperties().ToList();
            var fields = typeof(TE).GetFields().ToList();


            foreach (var field in fields)
            {
                var name = field.Name;
                var prop = list.FirstOrDefault(x => x.Name == name);
                if (prop != null && field.FieldType == prop.PropertyType) prop.SetValue(instanceTo, field.GetValue(null), null);

            }
        }

        /// <summary>
        /// Returns only the bare method name of the frame, without its declaring type.
        /// </summary>
        public static string GetMethodName(StackFrame sf)
        {
            var method = sf.GetMethod();

            return method.Name;

        }
        /// <summary>
        /// Looks up a public method of T by name and invokes it with no arguments. GetMethod
        /// returns null when no such method exists and throws when overloads share the name.
        /// </summary>
        public static void DoMethod<T>(string methodStr, T t)
        {
            var method = typeof(T).GetMethod(methodStr);
            method.Invoke(t, null);
        }
        /// <summary>
        /// Order matters here: SetListPropTo filters against ListPropFrom, so the source list must
        /// be built first.
        /// </summary>
        private void SetListPropertyFromTo<T, TE>()
        {
            SetListPropertyFrom<T>();
            SetListPropTo<TE>();

        }
        /// <summary>
        /// Replaces any earlier ListPropFrom with a new list holding every public property of T.
        /// </summary>
        private void SetListPropertyFrom<T>()
        {
            ListPropFrom = new List<PropertyInfo>();
            PropertyInfo propE;
            var ar = typeof(T).GetProperties();
            for (var ind = 0; ind < ar.Length; ind++)
            {
                propE = ar[ind];
                ListPropFrom.Add(propE);
            }
        }
        /// <summary>
        /// Keeps the properties of T whose names, compared case-sensitively, appear in
        /// ListPropFrom; a source list {Id, Name} and a target type {Name, Age} give {Name}.
        /// </summary>
        private void SetListPropTo<T>()
        {
            ListPropTo = new List<PropertyInfo>();
            var type = typeof(T);

            var ar = type.GetProperties();
            foreach (var propE in ar)
            {
                var name = propE.Name;
                if (ListPropFrom.Any(x => x.Name == name)) ListPropTo.Add(propE);
            }
        }
        /// <summary>
        /// Sorts into a new list and then clears and refills the same list object, so every holder
        /// of a reference to it sees the new order.
        /// </summary>
        public static void SetListOrderBy<T>(List<T> list, string nameProperty)
        {
            var listOrdered = OrderBy(list.AsQueryable(), nameProperty).ToList();
            list.Clear();
            list.AddRange(listOrdered);

        }
        /// <summary>
        /// Refills item by item, so observers get the notification from Clear followed by one Add
        /// notification per item.
        /// </summary>
        public static void SetListOrderBy<T>(ObservableCollection<T> list, string nameProperty)
        {
            var listOrdered = OrderBy(list.AsQueryable(), nameProperty).ToList();
            list.Clear();
            foreach (var b in listOrdered) list.Add(b);
        }
        /// <summary>
        /// Works like SetListOrderBy, but in descending key order.
        /// </summary>
        public static void SetListOrderByDesc<T>(List<T> list, string nameProperty)
        {
            var listOrdered = OrderByDesc(list.AsQueryable(), nameProperty).ToList();
            list.Clear();
            list.AddRange(listOrdered);

        }
        /// <summary>
        /// Works like the ObservableCollection overload of SetListOrderBy, but in descending order,
        /// with the same notifications.
        /// </summary>
        public static void SetListOrderByDesc<T>(ObservableCollection<T> list, string nameProperty)
        {
            var listOrdered = OrderByDesc(list.AsQueryable(), nameProperty).ToList();
            list.Clear();
            foreach (var b in listOrdered) list.Add(b);
        }


        /// <summary>
        /// The string passed to Order must be the name of a Queryable method, because Order looks
        /// the method up by that name.
        /// </summary>
        public static IQueryable<T> OrderBy<T>(IQueryable<T> source, string ordering)
        {
            return Order(source, ordering, "OrderBy");
        }
        public static IQueryable<T> OrderByDesc<T>(IQueryable<T> source, string nameProperty)
        {
            return Order(source, nameProperty, "OrderByDescending");
        }

        /// <summary>
        /// Builds Queryable.OrderBy(source, p =&gt; p.Name) at run time. The type arguments are the
        /// element type and the property type, so value-type keys are not boxed. The name must
        /// match a public property exactly; otherwise property is null and expression building
        /// throws. Over an in-memory list the sort is stable, so equal keys keep their order.
        /// </summary>
        private static IQueryable<T> Order<T>(IQueryable<T> source, string nameProperty, string orderBy)
        {
            var type = typeof(T);
            var property = type.GetProperty(nameProperty);
            var parameter = Expression.Parameter(type, "p");
            MemberExpression memberExpr = Expression.MakeMemberAccess(parameter, property);
            var keySelector = Expression.Lambda(memberExpr, parameter);
            // For T = Person and a property Age of type int this builds Queryable.OrderBy<Person,
            // int>(source, p => p.Age). Over List<T>.AsQueryable the provider is EnumerableQuery,
            // which runs the call in memory.
            var methodCallExp = Expression.Call(typeof(Queryable), orderBy, new[] { type, property.PropertyType }, source.Expression, Expression.Quote(keySelector));

            return source.Provider.CreateQuery<T>(methodCallExp);
        }
        /// <summary>
        /// Builds a new property list on every call; for many items, get one list from GetProps and
        /// pass it to the three-argument overload.
        /// </summary>
        public static string GetPropertyValue<T>(T t, string propertyName)
        {
            var props = GetProps<T>();
            return GetPropertyValue(t, propertyName, props);
        }
        /// <summary>
        /// Copies each public field of instanceFrom into the same-named property of instanceTo
        /// through the object overload of SetPropValue, so string values headed for DateTime?,
        /// decimal? or decimal properties are parsed. In replaced mode a field is skipped when the
        /// target already reads as a non-empty string: a target Name of "Ann" stays "Ann" when the
        /// field holds "Bob". Types that GetPropertyValue does not format read as "", so those
        /// targets are still written.
        /// </summary>
        public static void CopyInstanceFromFieldToProp<T, TE>(T instanceFrom, TE instanceTo, bool isReplacedMode = false)
        {
            var props = GetProps<TE>();
            if (props.Count == 0) return;
            var fields = typeof(T).GetFields().ToList();
            if (fields.Count == 0) return;
            foreach (var field in fields)
            {
                var name = field.Name;

                var value = field.GetValue(instanceFrom);
                if (isReplacedMode)
                {
                    var str = GetPropertyValue(instanceTo, name);
                    if (!string.IsNullOrEmpty(str)) continue;

                }
                // Fields with no property of the same name are ignored inside SetPropValue.
                SetPropValue(instanceTo, name, value, props);



            }

        }
        /// <summary>
        /// Returns true when T has a public property with that name. By default (ignoreCase true)
        /// names are compared through IsEqualIgnoreCase; otherwise they must match exactly.
        /// </summary>
        public static bool IsProperty<T>(string propertyName, bool ignoreCase = true)
        {
            if (ignoreCase == false)
            {
                var prop1 = typeof(T).GetProperties().FirstOrDefault(x => x.Name == propertyName);
                return prop1 != null;
            }
            else
            {
                var prop2 = typeof(T).GetProperties().FirstOrDefault(x => x.Name.IsEqualIgnoreCase(propertyName));
                return prop2 != null;
            }

        }
        /// <summary>
        /// Performs the same lookup as IsProperty but returns the first matching PropertyInfo, or
        /// null. When several names differ only in case, the case-insensitive search takes
        /// whichever comes first in GetProperties order.
        /// </summary>
        public static PropertyInfo GetPropertyInfo<T>(string propertyName, bool ignoreCase = true)
        {

            if (ignoreCase == false)
            {
                var prop1 = typeof(T).GetProperties().FirstOrDefault(x => x.Name == propertyName);
                return prop1;
            }
            else
            {
                var prop2 = typeof(T).GetProperties().FirstOrDefault(x => x.Name.IsEqualIgnoreCase(propertyName));
                return prop2;
            }

        }
        /// <summary>
        /// Builds a text table with the property names in row 0 and one row per item below it,
        /// holding each value's ToString() or "" for null. Properties whose type name contains
        /// "List" are left out, for example List&lt;int&gt;, whose type name is "List`1". With
        /// three items and two kept properties the array is 4 by 2.
        /// </summary>
        public static string[,] GetArrStrFromList<T>(List<T> list)
        {
            var props = typeof(T).GetProperties().Where(x => !x.PropertyType.Name.Contains("List")).ToList();
            var count = props.Count;
            var rowCount = list.Count + 1;
            var arr = new string[rowCount, count];
            var ind = 0;
            for (; ind < count; ind++)
            {
                arr[0, ind] = props[ind].Name;
            }
            var row = 0;
            foreach (var t in list)
            {
                // The row number is raised before writing, so the first item lands in row 1, under
                // the header row.
                row++;
                ind = 0;
                for (; ind < props.Count; ind++)
                {
                    var prop = props[ind];

                    var name = prop.Name;
                    if (props.All(x => x.Name != name)) continue;
                    var value1 = prop.GetValue(t, null);
                    var str = value1 != null ? value1.ToString() : "";
                    arr[row, ind] = str;

                }
            }
            return arr;
        }
        /// <summary>
        /// Formats only properties of type string, int, int?, decimal?, DateTime? and Guid. Other
        /// types and names not in list give "". A string property holding null returns null, not
        /// "".
        /// </summary>
        public static string GetPropertyValue<T>(T t, string propertyName, List<PropertyInfo> list)
        {
            if (list.All(x => x.Name != propertyName)) return "";
            foreach (var prop in list)
            {
                if (prop.Name == propertyName)
                {
                    var value = prop.GetValue(t, null);

                    if (prop.PropertyType == typeof(string))
                    {

                        return (string)value;
                    }
                    if (prop.PropertyType == typeof(int))
                    {
                        var value1 = (int)value;
                        return value1.ToString();
                    }
                    if (prop.PropertyType == typeof(int?))
                    {
                        var value1 = (int?)value;
                        return value1.ToString();
                    }
                    // Formats with the current culture and then turns a decimal comma into a dot,
                    // so 1,5 under a comma culture becomes "1.5". A null value gives "".
                    if (prop.PropertyType == typeof(decimal?))
                    {
                        var value1 = (decimal?)value;
                        var str = value1.ToString();
                        var sign = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        if (sign == ",")
                        {
                            str = str.Replace(",", ".");
                        }
                        return str;
                    }
                    // Null gives "". When hour, minute and second are all zero the value goes
                    // through ToStringShort, regardless of milliseconds; any other time uses the
                    // full culture ToString.
                    if (prop.PropertyType == typeof(DateTime?))
                    {
                        var value1 = (DateTime?)value;
                        if (!value1.HasValue) return "";
                        var hour = value1.Value.Hour;
                        var min = value1.Value.Minute;
                        var sec = value1.Value.Second;
                        if (hour == 0 && min == 0 && sec == 0) return value1.ToStringShort();
                        return value1.ToString();

                    }
                    if (prop.PropertyType == typeof(Guid))
                    {
                        var value1 = (Guid)value;

                        return value1.ToString();

                    }
                }

            }
            return "";
        }
        /// <summary>
        /// Produces "DeclaringType&gt;&gt; MethodName", or a fixed marker when the frame's method
        /// has no declaring type.
        /// </summary>
        public static string GetClassMethodValue(StackFrame sf)
        {
            var declaringType = sf.GetMethod().DeclaringType;
            if (declaringType != null)
            {
                return string.Format("{0}>> {1}", declaringType, sf.GetMethod().Name);
            }
            else return "!!!declaringType==null";
        }
        /// <summary>
        /// Returns a new list of T's public properties that the caller owns and can reuse in the
        /// list-taking overloads.
        /// </summary>
        public static List<PropertyInfo> GetProps<T>()
        {
            var listPropertyInfo = new List<PropertyInfo>();

            var props = typeof(T).GetProperties();
            foreach (var prop in props)
            {
                listPropertyInfo.Add(prop);
            }
            return listPropertyInfo;
        }
        /// <summary>
        /// Sets the first property named exactly name. A string value headed for a DateTime?,
        /// decimal? or decimal property is handed to the matching Parsing helper; any other value
        /// is set directly and must already be assignable to the property type.
        /// </summary>
        public static void SetPropValue<T>(T instance, string name, object value, List<PropertyInfo> list)
        {

            if (list.Count == 0) return;
            var prop = list.FirstOrDefault(x => x.Name == name);
            if (prop == null) return;
            if (prop.PropertyType == typeof(DateTime?) && value is string)
            {
                var strValue = (string)value;
                Parsing.SetPropertyInfoDateTimeString(prop, strValue, instance);
            }
            else if (prop.PropertyType == typeof(decimal?) && value is string)
            {
                var strValue = (string)value;
                Parsing.SetPropertyInfoDecimalFromString(prop, strValue, instance);
            }
            else if (prop.PropertyType == typeof(decimal) && value is string)
            {
             
                var strValue = (string)value;
                // Only the non-nullable decimal turns "" into "0" before parsing; a decimal?
                // property receives the empty string unchanged.
                if (strValue == "") strValue = "0";
                Parsing.SetPropertyInfoDecimalFromString(prop, strValue, instance);

            }
            else
            {
                prop.SetValue(instance, value, null);
            }
        }
        /// <summary>
        /// Converts the string for string, decimal?, double, DateTime?, Guid, int and bool
        /// properties and returns after the first name match. Other property types and a null value
        /// leave the instance unchanged.
        /// </summary>
        public static void SetPropValue<T>(T instance, string name, string value, List<PropertyInfo> list)
        {
            if (list.Count == 0) return;
            foreach (var prop in list)
            {
                if (prop.Name == name && value != null)
                {
                    if (prop.PropertyType == typeof(string))
                    {
                        prop.SetValue(instance, value, null);
                        return;
                    }
                    if (prop.PropertyType == typeof(decimal?))
                    {

                        Parsing.SetPropertyInfoDecimalFromString(prop, value, instance);
                        return;
                    }
                    if (prop.PropertyType == typeof(double))
                    {

                        Parsing.SetPropertyInfoDoubleFromString(prop, value, instance);
                        return;
                    }
                    if (prop.PropertyType == typeof(DateTime?))
                    {
                        var dt = DateTimeCl.GetDateTime(value);
                        prop.SetValue(instance, dt, null);
                        return;
                    }
                    if (prop.PropertyType == typeof(Guid))
                    {

                        var val = value.ToGuid();

                        prop.SetValue(instance, val, null);
                        return;
                    }

                    if (prop.PropertyType == typeof(int))
                    {
                        // Passes -1 as the second argument of GetIntFromString and writes whatever
                        // int comes back.
                        var val = Parsing.GetIntFromString(value, -1);
                        prop.SetValue(instance, val, null);
                        return;
                    }
                    if (prop.PropertyType == typeof(bool))
                    {
                        var val = Parsing.GetBoolFromStr(value);
                        // The bool is written only when GetBoolFromStr returns a value, so text it
                        // cannot read leaves the previous value in place.
                        if (val != null)
                        {
                            var val2 = val.Value;
                            prop.SetValue(instance, val2, null);
                        }
                        return;
                    }




                }
            }
        }
        /// <summary>
        /// Does nothing unless the property is named name and obj is non-null. The checks run in
        /// this order: byte arrays, bool and bool? from text, an exact type match set directly, and
        /// finally a conversion of obj.ToString() by target type.
        /// </summary>
        public static void SetPropValueParsingObj<T>(T instance, string name, object obj, PropertyInfo propertyInfo)
        {
            if (propertyInfo.Name == name && obj != null)
            {

                if (propertyInfo.Name == name && obj != null)
                {
                    if (propertyInfo.PropertyType == typeof(byte[]) && obj is byte[])
                    {

                        propertyInfo.SetValue(instance, obj, null);
                        return;
                    }
                    // A byte array goes only into a byte[] property; for any other target it is
                    // dropped without a write.
                    if (obj is byte[]) return;
                    if (propertyInfo.PropertyType == typeof(bool))
                    {
                        if (obj is string)
                        {
                            var str = (string)obj;
                            var b = Parsing.GetBoolFromStr(str);
                            propertyInfo.SetValue(instance, b, null);
                            return;
                        }
                    }
                    if (propertyInfo.PropertyType == typeof(bool?))
                    {
                        // A boxed bool also passes the bool? test, so a plain bool value is stored
                        // directly in a bool? property.
                        if (obj is bool?)
                        {
                            propertyInfo.SetValue(instance, obj, null);
                            return;
                        }

                        if (obj is string)
                        {
                            var str = (string)obj;
                            var b = Parsing.GetBoolFromStr(str);
                            propertyInfo.SetValue(instance, b, null);
                            return;
                        }
                    }
                    // An int 5 going into an int property is set as it is; a long 5 going into an
                    // int property fails this test and is parsed from the text "5" further down.
                    if (propertyInfo.PropertyType == obj.GetType())
                    {
                        // Strings are trimmed before storing, both here and on the conversion path
                        // below.
                        if (propertyInfo.PropertyType == typeof(string))
                        {
                            var str1 = obj.ToString();
                            str1 = str1.Trim();
                            propertyInfo.SetValue(instance, str1, null);
                            return;
                        }
                        propertyInfo.SetValue(instance, obj, null);

                        return;
                    }

                    var strV = obj.ToString();
                    if (propertyInfo.PropertyType == typeof(string))
                    {
                        strV = strV.Trim();
                        propertyInfo.SetValue(instance, strV, null);
                        return;
                    }
                    if (propertyInfo.PropertyType == typeof(int))
                    {
                        var val = Parsing.GetIntFromString(strV, 0);
                        propertyInfo.SetValue(instance, val, null);
                        return;
                    }
                    if (propertyInfo.PropertyType == typeof(long))
                    {
                        var val = Parsing.GetLongFromStr(strV);
                        propertyInfo.SetValue(instance, val, null);
                        return;
                    }
                    if (propertyInfo.PropertyType == typeof(int?))
                    {
                        // Passes -10 and returns without writing when -10 comes back, so the
                        // property keeps its old value in that case.
                        var val = Parsing.GetIntFromString(strV, -10);
                        if (val == -10) return;
                        propertyInfo.SetValue(instance, val, null);
                        return;

                    }
                    if (propertyInfo.PropertyType == typeof(DateTime))
                    {
                        var val = DateTimeCl.GetDateTime(strV);

                        propertyInfo.SetValue(instance, val, null);


                        return;
                    }
                    // These three checks do not return, but the property types are distinct, so at
                    // most one of them fires.
                    if (propertyInfo.PropertyType == typeof(decimal?))
                        Parsing.SetPropertyInfoDecimalFromString(propertyInfo, strV, instance);
                    if (propertyInfo.PropertyType == typeof(double))
                        Parsing.SetPropertyInfoDoubleFromString(propertyInfo, strV, instance);
                    if (propertyInfo.PropertyType == typeof(double?))
                        Parsing.SetPropertyInfoDoubleFromString(propertyInfo, strV, instance);
                    // The DateTime? branch assigns a DateTime as it is and parses any other value's text.
                    if (propertyInfo.PropertyType == typeof(DateTime?))
                    {
                        // Empty text sets the nullable date to null.
                        if (string.IsNullOrEmpty(strV))
                        {
                            propertyInfo.SetValue(instance, null, null);
                        }
                        else

                        {
                            propertyInfo.SetValue(instance, obj is DateTime ? obj : DateTimeCl.GetDateTime(strV), null);

                        }

                    }
                }
            }
        }
        /// <summary>
        /// Runs the single-property overload for every property in list; only the properties named
        /// name take the value.
        /// </summary>
        public static void SetPropValueParsingObj<T>(T instance, string name, object obj, List<PropertyInfo> list)
        {

            if (list.Count == 0) return;
            foreach (var prop in list)
            {
                SetPropValueParsingObj(instance, name, obj, prop);
            }
        }
        /// <summary>
        /// Builds a new property list and delegates to the string overload of SetPropValue.
        /// </summary>
        public static void SetPropValue<T>(T instance, string name, string value)
        {
            var list = GetProps<T>();
            SetPropValue(instance, name, value, list);
        }
        /// <summary>
        /// Returns the value of a property with that name whose type is exactly System.Int32. It
        /// returns -1 when no such property exists, so a stored -1 cannot be told apart from a
        /// missing property.
        /// </summary>
        public static int GetIntPropValue<T>(T instance, string name)
        {
            var list = GetProps<T>();
            foreach (var prop in list)
            {
                var type = prop.PropertyType;
                var name2 = prop.Name;
                if (name2 == name && type.ToString() == "System.Int32")
                {
                    var value = prop.GetValue(instance, null);
                    if (value != null) return (int)value;

                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the value of a string property with that name; a null value or a missing
        /// property gives "".
        /// </summary>
        public static string GetStringPropValue<T>(T instance, string name)
        {

            var list = GetProps<T>();
            foreach (var prop in list)
            {
                var type = prop.PropertyType;
                var name2 = prop.Name;
                if (name2 == name && type.ToString() == "System.String")
                {
                    var value = prop.GetValue(instance, null);
                    if (value != null) return value.ToString();

                }
            }
            return "";

        }

        /// <summary>
        /// Returns the names of properties whose values differ between t and tEnd. Any property
        /// named "id", in any case, is skipped. Only string, int, bool, List&lt;int&gt; and
        /// DateTime properties are compared; others are never reported.
        /// </summary>
        public static List<string> GetListPropModified<T>(T t, T tEnd)
        {
            var listModified = new List<string>();
            var arr = typeof(T).GetProperties();
            foreach (var p in arr)
            {
                var name = p.Name;
                if (name.ToLower() == "id") continue;
                var v1 = p.GetValue(t, null);
                var v2 = p.GetValue(tEnd, null);
                var type = p.PropertyType;

                if (type == typeof(string))
                {
                    var str1 = (string)v1;
                    var str2 = (string)v2;
                    if (str1 != str2) listModified.Add(name);
                }
                if (type == typeof(int))
                {
                    var i1 = (int)v1;
                    var i2 = (int)v2;
                    if (i1 != i2) listModified.Add(name);
                }
                if (type == typeof(bool))
                {
                    var i1 = (bool)v1;
                    var i2 = (bool)v2;
                    if (i1 != i2) listModified.Add(name);
                }
                if (type == typeof(List<int>))
                {
                    var li1 = (List<int>)v1;
                    var li2 = (List<int>)v2;
                    // Lists are compared as comma-joined text, so order counts: [1,2] and [2,1]
                    // differ, while two equal sequences match.
                    var str3 = string.Join(",", li1);
                    var str4 = string.Join(",", li2);
                    if (str3 != str4) listModified.Add(name);
                }
                if (type == typeof(DateTime))
                {
                    var d1 = (DateTime)v1;
                    var d2 = (DateTime)v2;
                    // The gap is truncated to whole milliseconds and made positive: a gap of 200.9
                    // ms becomes 200 and is not reported, while 201 ms is.
                    var d3 = Math.Abs(Math.Truncate((d1 - d2).TotalMilliseconds));
                    if (d3 > 200) listModified.Add(name);
                }
            }
            return listModified;
        }
        /// <summary>
        /// Applies the same skips, types and tolerances as GetListPropModified but returns false at
        /// the first difference. It returns true when no compared property differs.
        /// </summary>
        public static bool IsEqual<T>(T t, T tEnd)
        {
            var arr = typeof(T).GetProperties();
            foreach (var p in arr)
            {
                var name = p.Name;
                if (name.ToLower() == "id") continue;
                var v1 = p.GetValue(t, null);
                var v2 = p.GetValue(tEnd, null);
                var type = p.PropertyType;

                if (type == typeof(string))
                {
                    var str1 = (string)v1;
                    var str2 = (string)v2;
                    if (str1 != str2) return false;
                }
                if (type == typeof(int))
                {
                    var i1 = (int)v1;
                    var i2 = (int)v2;
                    if (i1 != i2) return false;
                }
                if (type == typeof(bool))
                {
                    var i1 = (bool)v1;
                    var i2 = (bool)v2;
                    if (i1 != i2) return false;
                }
                if (type == typeof(List<int>))
                {
                    var li1 = (List<int>)v1;
                    var li2 = (List<int>)v2;
                    var str3 = string.Join(",", li1);
                    var str4 = string.Join(",", li2);
                    if (str3 != str4) return false;
                }
                if (type == typeof(DateTime))
                {
                    var d1 = (DateTime)v1;
                    var d2 = (DateTime)v2;
                    var d3 = Math.Abs(Math.Truncate((d1 - d2).TotalMilliseconds));
                    if (d3 > 200) return false;
                }
            }
            return true;
        }
    }
}
