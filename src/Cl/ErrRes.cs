/*
 * Carries an error message; IsErr becomes true once Err is non-empty.
 */
namespace refSql.Cl
{
  public class ErrRes
  {
    public bool IsErr { get { return !string.IsNullOrEmpty(Err); } }
    public string Err = "";

  }
}
