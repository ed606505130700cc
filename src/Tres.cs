/*
 * Result holders that pair a value with error text. Tres and both ResErr classes leave Err null
 * until it is set, so callers test for null or empty.
 */
namespace refSql {
    public class Tres<T> {
        public T Ti { get; set; }
        public string Err { get; set; }
    }

    public class ResErr<T> {
        public string Err { get; set; }
        public T Ti { get; set; }
    }
    public class resErr<T> {
        public string err { get; set; }
        public T ti { get; set; }

        /// <summary>
        /// Starts with an empty error and a new T, so ti is not null after construction; T needs a
        /// public parameterless constructor.
        /// </summary>
        public resErr() {
            err = "";
            ti = (T)System.Activator.CreateInstance(typeof(T));
        }
    }


    public class ResErr<T, TE> {
        public string Err { get; set; }
        public T Ti { get; set; }
        public TE Te { get; set; }
    }
}
