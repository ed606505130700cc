/*
 * Copies values between objects of different types by matching public property names (and, in one
 * method, field names) through reflection. The instance methods share ListPropFrom and ListPropTo
 * as state. The list copies fill both first, copy each item with isClearAfter false, and clear
 * them after the loop. The single-instance copies reload them when empty and clear them afterwards
 * by default. Most paths end in the static CopyInstanceStatic, which can convert values when
 * parsing is on. Helpers also compare objects property by property as text and build a dictionary
 * keyed by a lowercased string property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using refSql.Cl;

namespace refSql
{
  public class ReflectingCopy
  {
    #region Fields

    /// <summary>
    /// Source properties used by the instance copies. SetListPropertyFrom replaces the list, and
    /// the copy methods reload it when it is null or empty. It is cleared after a copy unless
    /// isClearAfter is false.
    /// </summary>
    public List<PropertyInfo> ListPropFrom { get; set; }
    /// <summary>
    /// Target properties. After SetListPropTo it holds only those whose name also appears in
    /// ListPropFrom.
    /// </summary>
    public List<PropertyInfo> ListPropTo { get; set; }
    /// <summary>
    /// Passed to CopyInstanceStatic as isParsing by CopyInstance. While false, values are assigned
    /// without conversion.
    /// </summary>
    public bool IsParsing = false;

    /// <summary>
    /// Format that CopyInstance uses when a DateTime source is written to a string target.
    /// </summary>
    private DateFormat _dateTimeFormat = DateFormat.Full;

    #endregion Fields

    #region Public Methods

    #region CVal

    /// <summary>
    /// For each public field of TE, it finds the property of T with the exact same name. When the
    /// types match, the value is copied raw. A string field fed by a non-string property first
    /// takes the matching entry from ReflectingPropValue.GetListPropValue, otherwise the ToString
    /// of a non-null value. Any other type mismatch leaves the field untouched.
    /// </summary>
    public static void CopyPropsToFields<T, TE>(T t, TE te)
    {
      // This is computed once before the loop and is read only for string fields whose property is
      // not a string.
      var listPropValue = ReflectingPropValue.GetListPropValue(t, false);

      var propsFrom = typeof(T).GetProperties();
      var fieldsTo = typeof(TE).GetFields();

      foreach (var field in fieldsTo)
      {
        PropertyInfo propertyInfo = propsFrom.FirstOrDefault(x => x.Name == field.Name);
        var fieldType = field.FieldType;
        if (propertyInfo != null)
        {
          var propType = propertyInfo.PropertyType;
          if (fieldType == propType)
          {
            var val = propertyInfo.GetValue(t, null);
            field.SetValue(te, val);
          }
          else if (fieldType == typeof(string) && propType != typeof(string))
          {
            var valueFromPropList = listPropValue
              .FirstOrDefault(x => x.Prop == field.Name);
            if (valueFromPropList != null)
            {
              field.SetValue(te, valueFromPropList.Value);
            }
            else if(propertyInfo.GetValue(t, null) != null)
            {
              var val = propertyInfo.GetValue(t, null).ToString();
              field.SetValue(te, val);
            }
          }
        }
      }
    }

    #endregion CVal

    /// <summary>
    /// Each new TE comes from its public parameterless constructor, so Activator throws if TE has
    /// none. Items are copied with isClearAfter false so the prepared property lists survive across
    /// items, and they are cleared only once after the loop.
    /// </summary>
    public void CopyListNoByte<T, TE>(IEnumerable<T> listFrom, List<TE> listTo)
    {
      SetListPropertyFromTo<T, TE>();

      foreach (var inF in listFrom)
      {
        var c = (TE)Activator.CreateInstance(typeof(TE));

        CopyInstanceNoByte(inF, c, false);

        listTo.Add(c);
      }

      ClearAfterListFromTo();
    }

    /// <summary>
    /// This also turns IsParsing on, so every conversion in CopyInstanceStatic applies to later
    /// CopyInstance calls, not just the date format.
    /// </summary>
    public void SetDateTimeFormatNoSeconds()
    {
      IsParsing = true;
      _dateTimeFormat = DateFormat.NoSecond;
    }

    /// <summary>
    /// Same loop as CopyListNoByte, but it goes through CopyInstance, so IsParsing, _dateTimeFormat
    /// and the static IsCaseIgnored all take effect.
    /// </summary>
    public void CopyList<T, TE>(IEnumerable<T> listFrom, List<TE> listTo)
    {
      SetListPropertyFromTo<T, TE>();

      foreach (T inF in listFrom)
      {
        var c = (TE)Activator.CreateInstance(typeof(TE));

        CopyInstance(inF, c, false);

        listTo.Add(c);
      }

      ClearAfterListFromTo();
    }

    /// <summary>
    /// TCf and TCt are the item types used for properties whose source type name contains
    /// "Collection".
    /// </summary>
    public void CopyList<T, TE, TCf, TCt>(IEnumerable<T> listFrom, List<TE> listTo)
    {
      SetListPropertyFromTo<T, TE>();

      foreach (T inF in listFrom)
      {
        var c = (TE)Activator.CreateInstance(typeof(TE));

        CopyInstance<T, TE, TCf, TCt>(inF, c, false);

        listTo.Add(c);
      }

      ClearAfterListFromTo();
    }

    public void CopyList<T, TE>(IEnumerable<T> listFrom, ObservableCollection<TE> listTo)
    {
      SetListPropertyFromTo<T, TE>();

      foreach (T inF in listFrom)
      {
        var c = (TE)Activator.CreateInstance(typeof(TE));

        CopyInstance(inF, c, false);

        listTo.Add(c);
      }

      ClearAfterListFromTo();
    }

    /// <summary>
    /// The order matters because SetListPropTo filters against ListPropFrom, which must already
    /// hold the source properties.
    /// </summary>
    public void SetListPropertyFromTo<T, TE>()
    {
      SetListPropertyFrom<T>();
      SetListPropTo<TE>();
    }

    #endregion Public Methods

    /// <summary>
    /// Static, so it is shared by every instance. Both CopyInstance and the DateFormat overload of
    /// CopyInstanceStatic read it.
    /// </summary>
    public static bool IsCaseIgnored = false;

    #region Private Methods

    /// <summary>
    /// Clear empties the lists without nulling them. The next CopyInstance then sees Count 0 and
    /// reloads all properties of its own types.
    /// </summary>
    private void ClearAfterListFromTo(bool isClearAfter = true)
    {
      if (isClearAfter)
      {
        ListPropTo.Clear();
        ListPropFrom.Clear();
      }
    }

    private void SetListPropertyFrom<T>()
    {
      ListPropFrom = new List<PropertyInfo>();

      foreach (var prop in typeof(T).GetProperties())
      {
        ListPropFrom.Add(prop);
      }
    }

    private void SetListPropTo<T>()
    {
      ListPropTo = new List<PropertyInfo>();

      var typeTe = typeof(T);
      foreach (var prop in typeTe.GetProperties())
      {
        // Names are matched case-sensitively. For example, a source with Id and Name and a target
        // with Id and Title give ListPropTo = [Id].
        if (ListPropFrom.Any(x => x.Name == prop.Name))
          ListPropTo.Add(prop);
      }
    }

    /// <summary>
    /// It skips target byte[] properties, read-only targets and string[] sources, and assigns
    /// everything else without conversion. When a type has no public properties, the method returns
    /// before the lists are cleared.
    /// </summary>
    public void CopyInstanceNoByte<T, TE>(T instanceFrom, TE instanceTo, bool isClearAfter = true)
    {
      // A ListPropTo left empty by SetListPropTo (no shared names) is reloaded here with all TE
      // properties. The unmatched ones still fall through at the propFrom lookup.
      if (ListPropTo == null || ListPropTo.Count == 0)
        ListPropTo = typeof(TE).GetProperties().ToList();

      if (ListPropTo.Count == 0)
        return;

      if (ListPropFrom == null || ListPropFrom.Count == 0)
        this.ListPropFrom = typeof(T).GetProperties().ToList();

      if (ListPropFrom.Count == 0)
        return;

      foreach (PropertyInfo prop in ListPropTo)
      {
        var propFrom = ListPropFrom.FirstOrDefault(x => x.Name == prop.Name);
        if (propFrom == null)
        {
          continue;
        }

        if(prop.PropertyType == typeof(byte[]) )
        {
          continue;
        }

        if (!prop.CanWrite)
        {
          continue;
        }

        var val = propFrom.GetValue(instanceFrom, null);

        if (propFrom.PropertyType == typeof(string[]))
        {
          continue;
        }

        prop.SetValue(instanceTo, val, null);
      }

      ClearAfterListFromTo(isClearAfter);
    }

    /// <summary>
    /// For each item of listStart, it scans listEnd for any item with no property differences, and
    /// once one is found the remaining comparisons are skipped. Only missing start indices are
    /// reported. Order, extra end items, and several start items matching one end item all go
    /// unnoticed.
    /// </summary>
    public static List<string> GetComparison<T>(List<T> listStart, List<T> listEnd)
    {
      List<string> listRes = new List<string>();
      var len = listStart.Count;
      for (int i = 0; i < len; i++)
      {
        T start = listStart[i];
        bool isThere = false;
        foreach (T end in listEnd)
        {
          if (isThere)
            continue;
          var listDiff = GetComparison(start, end);
          isThere = (listDiff.Count == 0);
        }

        if (!isThere)
        {
          string txt = $"index: {i} not found!";
          listRes.Add(txt);
        }
      }

      return listRes;
    }

    /// <summary>
    /// Every public property is compared by its ToString text, with null read as "". So null and ""
    /// count as equal, and properties whose values print the same text are treated as equal. A
    /// difference in Age from 3 to 4 yields "name: Age =&gt; 3 != 4".
    /// </summary>
    public static List<string> GetComparison<T>(T instanceStart, T instanceEnd)
    {
      List<string> listRes = new List<string>();

      List<PropertyInfo> listProps = typeof(T).GetProperties().ToList();
      var lenProp = listProps.Count;
      var lenEqu = 0;
      foreach (var prop in listProps)
      {
        var pName = prop.Name;
        var pType = prop.PropertyType.Name;

        var valStart = prop.GetValue(instanceStart, null);
        var txtStart = (valStart == null) ? "" : valStart.ToString();

        var valEnd = prop.GetValue(instanceEnd, null);
        var txtEnd = (valEnd == null) ? "" : valEnd.ToString();

        if (txtStart == txtEnd)
        {
          ++lenEqu;
          continue;
        }

        var txtTo = $"name: {pName} => {txtStart} != {txtEnd}";
        listRes.Add(txtTo);
      }

      // All properties equal means listRes is already empty. A fresh empty list is returned in
      // that case.
      if (lenProp == lenEqu)
        return new List<string>();

      return listRes;
    }

    public static TE CopyInstanceStaticTest<T, TE>(T instanceFrom, DateFormat dateTimeFormat = DateFormat.Full)
    {
      TE instanceTo = (TE)Activator.CreateInstance(typeof(TE));

      return instanceTo;
    }

    /// <summary>
    /// Property lists are read once for the whole list. Parsing is always on and dates use the Full
    /// format. It returns without adding anything when either type has no public properties or
    /// listTo is null.
    /// </summary>
    public static void CopyListStatic<T, TE>(IEnumerable<T> listFrom, List<TE> listTo, bool isCaseIgnored = false)
    {
      var listPropTo = typeof(TE).GetProperties().ToList();
      if (listPropTo.Count == 0)
        return;

      var listPropFrom = typeof(T).GetProperties().ToList();
      if (listPropFrom.Count == 0)
        return;

      if (listTo == null)
        return;

      foreach (var instanceFrom in listFrom)
      {
        var instanceTo = (TE)Activator.CreateInstance(typeof(TE));
        CopyInstanceStatic(listPropFrom, listPropTo, instanceFrom, instanceTo, true, DateFormat.Full, isCaseIgnored);
        listTo.Add(instanceTo);
      }
    }

    /// <summary>
    /// Runs CopyInstanceStatic with parsing on, Full dates and the given case flag.
    /// </summary>
    public static void CopyInstanceStatic<T, TE>(T instanceFrom, TE instanceTo, bool isCaseIgnored)
    {
      List<PropertyInfo> listPropTo = typeof(TE).GetProperties().ToList();
      if (listPropTo.Count == 0)
        return;

      List<PropertyInfo> listPropFrom = typeof(T).GetProperties().ToList();
      if (listPropFrom.Count == 0)
        return;

      if (instanceTo == null)
        instanceTo = (TE)Activator.CreateInstance(typeof(TE));

      CopyInstanceStatic(listPropFrom, listPropTo, instanceFrom, instanceTo, true, DateFormat.Full, isCaseIgnored);
    }

    /// <summary>
    /// Like the overload above, but with the given date format and the static IsCaseIgnored.
    /// </summary>
    public static void CopyInstanceStatic<T, TE>(T instanceFrom, TE instanceTo, DateFormat dateTimeFormat = DateFormat.Full)
    {
      List<PropertyInfo> listPropTo = typeof(TE).GetProperties().ToList();
      if (listPropTo.Count == 0)
        return;

      List<PropertyInfo> listPropFrom = typeof(T).GetProperties().ToList();
      if (listPropFrom.Count == 0)
        return;

      if (instanceTo == null)
        instanceTo = (TE)Activator.CreateInstance(typeof(TE));

      CopyInstanceStatic(listPropFrom, listPropTo, instanceFrom, instanceTo, true, dateTimeFormat, IsCaseIgnored);
    }

    /// <summary>
    /// For each target property, it finds the source by exact name, then by lowercased name when
    /// isCaseIgnored is set. Source types whose name contains "Collection" are skipped. With
    /// isParsing, it converts non-string values to strings, decimal to int, and string to Guid.
    /// Otherwise it skips list-to-collection pairs, string arrays and enum targets. It then
    /// converts string or double to int when parsing, or assigns the value directly.
    /// </summary>
    public static void CopyInstanceStatic<T, TE>(List<PropertyInfo> listPropFrom, List<PropertyInfo> listPropTo, T instanceFrom, TE instanceTo, bool isParsing, DateFormat dateTimeFormat, bool isCaseIgnored)
    {
      // The condition is only logged and the loop still runs.
      if (instanceFrom == null)
      {
        LogException.AddLog("instanceFrom == null", new StackFrame());
      }

      foreach (PropertyInfo prop in listPropTo)
      {
        var propFrom = listPropFrom.FirstOrDefault(x => x.Name == prop.Name);
        if(isCaseIgnored && propFrom == null)
          propFrom = listPropFrom.FirstOrDefault(x => x.Name.ToLower() == prop.Name.ToLower());

        if (propFrom == null)
          continue;
        else
        {
          string nameTypeFrom = propFrom.PropertyType.Name;
          // Matches on the type name, so Collection`1 and ObservableCollection`1 are skipped here
          // but List`1 is not.
          if (nameTypeFrom.Contains("Collection"))
          {
            continue;
          }

          string typeTo = prop.PropertyType.Name;

          // An int 42 becomes "42", DateTime values go through GetDateValStr, and a null source
          // writes "".
          if (isParsing && prop.PropertyType == typeof(string) && propFrom.PropertyType != typeof(string))
          {
            var valFrom = propFrom.GetValue(instanceFrom, null);
            string valFromStr = valFrom == null ? "" : valFrom.ToString();

            if (valFrom != null)
            {
              var typeFrom = propFrom.PropertyType;
              if (typeFrom == typeof(DateTime?))
              {
                valFromStr = GetDateValStr((DateTime?)valFrom, dateTimeFormat);
              }

              if (typeFrom == typeof(DateTime))
              {
                valFromStr = GetDateValStr((DateTime)valFrom, dateTimeFormat);
              }
            }

            if (prop.CanWrite)
              prop.SetValue(instanceTo, valFromStr, null);
          }


          else if (isParsing && prop.PropertyType == typeof(int) && propFrom.PropertyType == typeof(decimal))
          {
            // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5m becomes 2
            // and 3.5m becomes 4. A null value gives 0, and an out-of-range decimal throws
            // OverflowException.
            int valInt = Convert.ToInt32(propFrom.GetValue(instanceFrom, null));
            if (prop.CanWrite)
            {
              prop.SetValue(instanceTo, valInt, null);
            }
          }

          else if (isParsing && prop.PropertyType == typeof(Guid) &&
              propFrom.PropertyType == typeof(string))
          {
            var valFrom = propFrom.GetValue(instanceFrom, null);
            string valFromStr = valFrom == null ? "" : valFrom.ToString();

            Guid guid = Parsing.GetGuidOld(valFromStr);
            if (prop.CanWrite)
              prop.SetValue(instanceTo, guid, null);
          }
          else
          {
            // For example, a Collection`1 target fed from a List`1 source is left unset.
            if (typeTo.Contains("Collection") && nameTypeFrom.Contains("List"))
            {
              continue;
            }

            if (typeTo.Contains("String[]"))
            {
              continue;
            }

            if (propFrom.PropertyType == typeof(string[]))
            {
              continue;
            }

            var val = propFrom.GetValue(instanceFrom, null);

            // It is looked up by name on the runtime type of instanceTo. Enum targets are skipped,
            // so no int or string is ever pushed into an enum.
            var propTo = instanceTo.GetType().GetProperty(prop.Name);

            var isEnum = propTo.PropertyType.IsEnum;
            if (isEnum)
            {
              continue;
            }

            //Convert t+o
            if (isParsing && prop.PropertyType == typeof(int) && propFrom.PropertyType == typeof(string))
            {
              var valFrom = propFrom.GetValue(instanceFrom, null);
              string valFromStr = valFrom == null ? "" : valFrom.ToString();
              var valInt = Parsing.GetIntFromString(valFromStr, 0);

              if (prop.CanWrite)
                prop.SetValue(instanceTo, valInt, null);
            }


            //Convert t+o
            else if (isParsing && prop.PropertyType == typeof(int) && propFrom.PropertyType == typeof(double))
            {
              var valFrom = propFrom.GetValue(instanceFrom, null);
              // This unboxes to double. Convert.ToInt32 then rounds with ties to even, so 2.5
              // becomes 2 and 2.6 becomes 3.
              double d = valFrom == null ? 0 : (double)valFrom;
              var valInt = Convert.ToInt32(d);

              if (prop.CanWrite)
                prop.SetValue(instanceTo, valInt, null);
            }
            else
            {
              // Any remaining type mismatch reaches SetValue unconverted, and reflection throws
              // ArgumentException.
              if (prop.CanWrite)
                prop.SetValue(instanceTo, val, null);
            }
          }
        }
      }
    }

    /// <summary>
    /// A null date gives "".
    /// </summary>
    private static string GetDateValStr(DateTime? value, DateFormat dateTimeFormat)
    {
      if (value.HasValue)
      {
        var dt = value.Value;
        return GetDateValStr(dt, dateTimeFormat);
      }
      else
        return "";
    }

    /// <summary>
    /// Full uses DateTime.ToString with the current culture, and Short uses ToShortDateString. A
    /// DateFormat value not listed in the switch returns "".
    /// </summary>
    private static string GetDateValStr(DateTime dt, DateFormat dateTimeFormat)
    {
      string txt = "";
      switch (dateTimeFormat)
      {
        case DateFormat.Full:
          txt = dt.ToString();
          break;
        case DateFormat.NoSecond:
          txt = dt.ToStringNoSeconds();
          break;
        case DateFormat.Short:
          txt = dt.ToShortDateString();
          break;
        case DateFormat.MonthPl:
          txt =dt.ToStringMonthPl();
          break;
        case DateFormat.DayShortPl:
          txt = dt.ToStringDayShortPl();
          break;
      }

      return txt;
    }

    /// <summary>
    /// Items are returned as objects only when the runtime type is a constructed List&lt;&gt;.
    /// Arrays, other collections and anything else give null. A null t throws inside the try and is
    /// caught, so it also yields null.
    /// </summary>
    public static List<object> GetListObject<T>(T t)
    {
      try
      {
        var type = t.GetType();
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
          var l = ((IEnumerable)t).Cast<object>().ToList();
          return l;
        }
      }
      catch (Exception)
      {
        return null;
      }


      return null;
    }

    /// <summary>
    /// The expression must be a direct member access such as x =&gt; x.Code, and the member must be
    /// a string property. Otherwise nameProperty matches nothing and an empty dictionary is
    /// returned.
    /// </summary>
    public static Dictionary<string, T> GetDictionary<T>(List<T> list, Expression<Func<T, string>> expression)
    {
      string nameProperty = "";
      var body = expression.Body as MemberExpression;
      if (body != null)
        nameProperty = body.Member.Name;

      var listProps = typeof(T).GetProperties().ToList();

      var indProp = -1;
      for (int count = 0; count < listProps.Count; count++)
      {
        var prop = listProps[count];
        var pName = prop.Name;
        if (pName == nameProperty)
        {
          var pType = prop.PropertyType;
          if (pType == typeof(string))
          {
            indProp = count;
            break;
          }
        }
      }

      if (indProp == -1)
        return new Dictionary<string, T>();

      Dictionary<string, T> dictionary = new Dictionary<string, T>();
      foreach (var entity in list)
      {
        // Keys are lowercased and empty values are skipped. If "AB" and "ab" both occur, only the
        // first entity is kept, under "ab".
        var txt = Convert.ToString(listProps[indProp].GetValue(entity, null));
        if (txt.IsNullOrEmpty())
          continue;

        txt = txt.ToLower();

        if (!dictionary.ContainsKey(txt))
        {
          dictionary.Add(txt, entity);
        }
      }

      return dictionary;
    }

    /// <summary>
    /// Loads any empty property list from the generic types, then delegates to CopyInstanceStatic
    /// with this instance's IsParsing and _dateTimeFormat and the static IsCaseIgnored.
    /// </summary>
    public void CopyInstance<T, TE>(T instanceFrom, TE instanceTo, bool isClearAfter = true)
    {
      if (ListPropTo == null || ListPropTo.Count == 0)
        ListPropTo = typeof(TE).GetProperties().ToList();
      if (ListPropTo.Count == 0)
        return;

      if (ListPropFrom == null || ListPropFrom.Count == 0)
        ListPropFrom = typeof(T).GetProperties().ToList();
      if (ListPropFrom.Count == 0)
        return;

      CopyInstanceStatic(ListPropFrom, ListPropTo, instanceFrom, instanceTo, IsParsing, _dateTimeFormat, IsCaseIgnored);

      ClearAfterListFromTo(isClearAfter);
    }

    /// <summary>
    /// No parsing or CanWrite checks happen here. A source property whose type name contains
    /// "Collection" is cast to IEnumerable&lt;TCf&gt; and rebuilt as a Collection&lt;TCt&gt;,
    /// copying same-name item properties raw. The target property must therefore accept a
    /// Collection&lt;TCt&gt;. All other matched properties are assigned raw.
    /// </summary>
    public void CopyInstance<T, TE, TCf, TCt>(T instanceFrom, TE instanceTo, bool isClearAfter = true)
    {
      if (ListPropTo == null || ListPropTo.Count == 0)
        ListPropTo = typeof(TE).GetProperties().ToList();
      if (ListPropTo.Count == 0)
        return;

      if (ListPropFrom == null || ListPropFrom.Count == 0)
        ListPropFrom = typeof(T).GetProperties().ToList();
      if (ListPropFrom.Count == 0)
        return;

      var listPropItemFrom = typeof(TCf).GetProperties().ToList();
      var listPropItemTo = typeof(TCt).GetProperties().ToList();

      foreach (var prop in ListPropTo)
      {
        var propFrom = ListPropFrom
          .FirstOrDefault(x => x.Name == prop.Name);

        if (propFrom == null)
          continue;

        var typeNameFrom = propFrom.PropertyType.Name;

        if (typeNameFrom.Contains("Collection"))
        {
          var val = propFrom.GetValue(instanceFrom, null);

          var collectionFrom = (IEnumerable<TCf>)val;
          var collectionTo = new Collection<TCt>();

          List<TCf> listItemFrom = collectionFrom.Cast<TCf>().ToList();

          foreach (var itemFrom in listItemFrom)
          {
            var itemTo = (TCt)Activator.CreateInstance(typeof(TCt));

            foreach (var propItemTo in listPropItemTo)
            {
              var propItemFrom = listPropItemFrom
                .FirstOrDefault(x => x.Name == propItemTo.Name);

              if (propItemFrom == null)
                continue;

              var val2 = propItemFrom.GetValue(itemFrom, null);
              propItemTo.SetValue(itemTo, val2, null);
            }

            collectionTo.Add(itemTo);
          }

          prop.SetValue(instanceTo, collectionTo, null);
        }
        else
        {
          var valNp = propFrom.GetValue(instanceFrom, null);
          prop.SetValue(instanceTo, valNp, null);
        }
      }

      ClearAfterListFromTo(isClearAfter);
    }

    /// <summary>
    /// Returns a new list of T's public properties on each call.
    /// </summary>
    public static List<PropertyInfo> GetProps<T>()
    {
      return typeof(T).GetProperties().ToList();
    }

    #endregion Private Methods
  }
}
