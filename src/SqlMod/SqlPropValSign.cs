/*
 * Breaks a lambda comparison such as x => x.Id == id into the property name, the runtime value of
 * the right side and a SQL operator, returned together as a PropValSign. The right side is
 * compiled into a parameterless delegate and run, so a captured local yields its value at call
 * time.
 */
using System;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using System.Reflection;

namespace refSql.SqlMod
{
    /// <summary>
    /// SqlPropValSign - Pega 3 itens PropValSign, Property, Value e Sign, como em AddWhere com Lambda.
    /// </summary>
    public class SqlPropValSign
    {
        /// <summary>
        /// No Wher using Lambda, Sign, Property and Value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="e"></param>
        /// <returns></returns>
        public static PropValSign GetSignPropValSign<T>(Expression<Func<T, bool>> e)
        {
            PropValSign propValSign = new PropValSign();

            BinaryExpression body = (BinaryExpression)e.Body;
            string[] arrBody = body.ToString().Split(' ');

            // The printed body splits into three space-separated tokens when it reads as left,
            // operator, right, as in (x.Id == value(...).id); only then is the middle token taken
            // as the sign, otherwise Sign stays null.
            if (arrBody.Count() == 3)
            {
                string signCs = arrBody[1];
                string sign = signCs;
                if (signCs.IsNullOrEmptyFalse())
                {
                    // C# operators become SQL ones: == turns to = and != to <>, while others such
                    // as > pass unchanged.
                    if (signCs == "==")
                        sign = "=";
                    if (signCs == "!=")
                        sign = "<>";
                }

                propValSign.Sign = sign;
            }

            MemberExpression right = (MemberExpression)body.Right;
            propValSign.Val = GetValue(right);

            MemberExpression left = (MemberExpression)body.Left;
            // Prop stays null when the left member is a field rather than a property.
            PropertyInfo propertyInfo = left.Member as PropertyInfo;
            if (propertyInfo != null)
                propValSign.Prop = propertyInfo.Name;

            return propValSign;
        }

        private static object GetValue(MemberExpression member)
        {
            // Converting to object boxes value types, so one Func<object> delegate can read a
            // member of any type.
            UnaryExpression objectMember = Expression.Convert(member, typeof(object));
            Expression<Func<object>> getterLambda = Expression.Lambda<Func<object>>(objectMember);
            Func<object> getter = getterLambda.Compile();

            return getter();
        }
    }

    /// <summary>
    /// PropValSign, Propriedade, Valor e Sinal.
    /// </summary>
    public class PropValSign
    {
        private string _prop;
        private object _val;
        private string _sign;

        /// <summary>
        /// Prop
        /// </summary>
        public string Prop
        {
            get { return _prop; }
            set { _prop = value; }
        }

        /// <summary>
        /// Val
        /// </summary>
        public object Val
        {
            get { return _val; }
            set { _val = value; }
        }

        /// <summary>
        /// Sign
        /// </summary>
        public string Sign
        {
            get { return _sign; }
            set { _sign = value; }
        }
    }
}
