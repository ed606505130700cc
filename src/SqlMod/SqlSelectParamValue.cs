/*
 * Turns a parameterless lambda over captured data into name and value pairs, and can hand those
 * pairs to a SqlSelect as update commands. GetListParamValue reads values by reflection on the
 * closure: a property of a captured object, a property one level deeper, or a captured variable
 * itself, which a list of ints, Guids or strings expands into one pair per element and any other
 * object into one pair per public property. Shapes it cannot read produce an empty list, in most
 * cases after a log entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data.SqlClient;
using System.Reflection;
using System.Diagnostics;

namespace refSql.SqlMod
{
    /// <summary>
    /// SqlSelectParam
    /// </summary>
    public class SqlSelectParamValue
    {
        /// <summary>
        /// Add command in 'List<ParamVal> CmdUpdate' using lambda.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expr"></param>
        /// <param name="sqlSelect"></param>
        public static void AddCmdUpdate<T>(Expression<Func<T>> expr, SqlSelect sqlSelect)
        {
            // Pairs are passed on in list order; an empty list adds no command.
            List<ParamVal> list = GetListParamValue(expr);

            foreach (ParamVal paramVal in list)
            {
                sqlSelect.AddCmdUpdate(paramVal.Param, paramVal.Value);
            }
        }

        /// <summary>
        /// Get a List of ParamValue using lambda.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expr"></param>
        /// <returns></returns>
        public static List<ParamVal> GetListParamValue<T>(Expression<Func<T>> expr)
        {
            var body = (MemberExpression)expr.Body;
            // The member name becomes the parameter name in every branch except the per-property
            // expansion of a captured object.
            string param = body.Member.Name;

            List<ParamVal> list = new List<ParamVal>();

            object value = null;

            if (body.Member as PropertyInfo != null)
            {
                var arg = (MemberExpression)body.Expression;

                // For () => obj.Name the closure is a constant, obj is a field on it, and Name is
                // read from that field's value; the single pair is added at the end.
                if (arg.Expression is ConstantExpression)
                {
                    var ce = (ConstantExpression)arg.Expression;
                    var container = ((FieldInfo)arg.Member).GetValue(ce.Value);
                    value = ((PropertyInfo)body.Member).GetValue(container, null);
                }
                else if (arg.Expression is MemberExpression)
                {
                    MemberExpression memberOuter = (MemberExpression)arg.Expression;

                    // For () => obj.Child.Name, obj is read from the closure, then Child from obj,
                    // and Name is looked up by name on the runtime type of Child.
                    if (memberOuter.Expression is ConstantExpression)
                    {
                        var ce = (ConstantExpression)memberOuter.Expression;
                        var container = ((FieldInfo)memberOuter.Member).GetValue(ce.Value);
                        var child = ((PropertyInfo)arg.Member).GetValue(container, null);

                        var propertyInfos = child.GetType().GetProperties();

                        PropertyInfo propertyInfo = propertyInfos.FirstOrDefault(x => x.Name == param);
                        if (propertyInfo != null)
                        {
                            value = propertyInfo.GetValue(child, null);
                        }
                        else
                        {
                            // A property missing from that runtime type ends here with an empty
                            // list and no log entry.
                            return new List<ParamVal>();
                        }
                    }
                    else
                    {
                        LogException.AddLog("Not Found: 01", new StackFrame());
                        return new List<ParamVal>();
                    }
                }
                else
                {
                    LogException.AddLog("Not Found: 02", new StackFrame());
                    return new List<ParamVal>();
                }
            }
            else if (body.Member as FieldInfo != null)
            {
                value = ((FieldInfo)body.Member).GetValue(((ConstantExpression)body.Expression).Value);

                if (value is ICollection)
                {
                    // A captured list expands into one pair per element, all under the same name:
                    // ids holding 3 and 5 gives (ids, 3) and (ids, 5).
                    if (value is List<int>)
                    {
                        List<int> listObj = (List<int>)value;
                        foreach (int obj in listObj)
                        {
                            list.Add(new ParamVal { Param = param, Value = obj });
                        }

                        return list;
                    }
                    else if (value is List<Guid>)
                    {
                        List<Guid> listObj = (List<Guid>)value;
                        foreach (Guid obj in listObj)
                        {
                            list.Add(new ParamVal { Param = param, Value = obj });
                        }

                        return list;
                    }
                    else if (value is List<string>)
                    {
                        List<string> listObj = (List<string>)value;
                        foreach (string obj in listObj)
                        {
                            list.Add(new ParamVal { Param = param, Value = obj });
                        }

                        return list;
                    }
                    else   
                    {
                        LogException.AddLog("Not Found: value is ICollection", new StackFrame());
                        return new List<ParamVal>();
                    }
                }
                else if (value == null)
                {
                    // A null captured variable yields one pair with a null value.
                    list.Add(new ParamVal { Param = param, Value = value });

                    return list;
                }
                else
                {   // value is object.
                    Type type = value.GetType();

                    // DateTime and string are taken whole instead of being split into their
                    // properties.
                    if (value is DateTime || value is string)
                    {
                        list.Add(new ParamVal { Param = param, Value = value });

                        return list;
                    }

                    // Other objects add one pair per public property and then fall through: p with
                    // Id 1 and Name "a" gives (Id, 1), (Name, "a") and finally (p, p). An int has
                    // no public properties, so it yields only the final pair.
                    List<PropertyInfo> listProperty = type.GetProperties().ToList();

                    foreach (var prop in listProperty)
                    {
                        string p = prop.Name;
                        var v = prop.GetValue(value, null);

                        list.Add(new ParamVal { Param = p, Value = v });
                    }
                }
            }
            else
            {
                LogException.AddLog("Not Found: else", new StackFrame());
                return new List<ParamVal>();
            }

            // The property branches and the object branch end here, adding the member name with
            // the value read above.
            list.Add(new ParamVal { Param = param, Value = value });

            return list;
        }
    }

    /// <summary>
    /// ParamValue
    /// </summary>
    public class ParamVal
    {
        private string _param;
        private object _value;

        /// <summary>
        /// Param
        /// </summary>
        public string Param
        {
            get { return _param; }
            set { _param = value; }
        }

        /// <summary>
        /// Value
        /// </summary>
        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
