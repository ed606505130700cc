/*
 * Plain holder of three strings: Prop, Value and PropToolTip.
 */
namespace refSql.Cl
{
  public class PropValue//Для свойства
  {
    public string Prop { get; set; }
    public string Value { get; set; }
    public string PropToolTip { get; set; }
  }
}
