using System.Collections.Generic;

namespace refSql
{
    //Пример.
    // У нас есть два списка объектов, скажем List<Student> listStart;   List<Student> listEnd;
    // listStart - представляет состояние списка людей до начала работы над ним;
    // listEnd - представляет состояние списка людей после работы над ним;
    // Объект список ListItemDeleted - представляет список объектов Student, которые надо удалить из listStart;
    // Объект список ListItemAdded - представляет список объектов Student, которые надо добавить в listStart;
    // Объект список ListItemModifiedProp - представляет список измененых объектов со списком измененных полей объекта в классе Student;

    /// <summary>
    /// Использованные функции:
    /// 1.GetPropertyValue - Функция  получающая значение у объекта T obj определенного по имени поля propertyName
    /// 2.GetListPropModified - Функция получает  список имен измененных свойств объекта 
    /// 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ReflectingComparison<T>
    {
        /// <summary>
        /// Start items whose Id also exists in the end list; only these are checked for modified
        /// properties.
        /// </summary>
        private List<T> _listItemNotDeleted = new List<T>();

        public List<T> ListStart = new List<T>();
        public List<T> ListEnd = new List<T>();

        /// <summary>
        /// These result lists stay null until SetLists is called.
        /// </summary>
        public List<T> ListItemDeleted { get; private set; }
        public List<T> ListItemAdded { get; private set; }
        public List<ItemModifiedListProp<T>> ListItemModifiedProp { get; set; }

        public ReflectingComparison(List<T> listStart, List<T> listEnd)
        {
            ListStart = listStart;
            ListEnd = listEnd;
        }


        /// <summary>
        /// Order matters: SetListDeleted fills _listItemNotDeleted, which SetListItemModified
        /// reads.
        /// </summary>
        public void SetLists()
        {
            _listItemNotDeleted = new List<T>();
            ListItemDeleted = new List<T>();
            ListItemAdded = new List<T>();
            ListItemModifiedProp = new List<ItemModifiedListProp<T>>();

            SetListDeleted();
            SetListItemAdded();
            SetListItemModified();
        }

        private void SetListItemAdded()
        {
            //Находит добавленные объекты, и помещает их в список ListItemAdded

            foreach (T itemEnd in ListEnd)
            {
                string endId = Reflecting.GetPropertyValue(itemEnd, "Id");
                // Items whose Id is an empty string are left out of every result list.
                if (endId == "") continue;

                bool res = this.IsAny(endId, ListStart);

                if (!res) ListItemAdded.Add(itemEnd);
            }
        }

        /// <summary>
        /// Linear search, so each pass is O(n·m) in the list sizes.
        /// </summary>
        private bool IsAny(string id, IEnumerable<T> list)
        {
            foreach (T itemInternal in list)
            {
                string internalId = Reflecting.GetPropertyValue(itemInternal, "Id");
                if (id == internalId) return true;
            }

            return false;
        }

        private void SetListItemModified()
        {
            //В этом списке остались те объекты которые были не удалены lisrNotDel
            //Находим не удаленный объект и ищем измененные поля в любом объекте класса T
            //Измененный объект  добавляем в список listMod
            //listStart - это то состояние списка объектов до начала работы над ним  - List<T> listStart
            //List<T> listEnd - это то состояние списка объектов, после работы над ним 
            foreach (T itemStart in _listItemNotDeleted)
            {
                string startId = Reflecting.GetPropertyValue(itemStart, "Id");
                if (startId == "") continue;

                // Never null-like here for a matched Id, because only items whose Id was found in
                // ListEnd reach this loop; with duplicate Ids the first match is used.
                T itemEnd = this.Find(startId, ListEnd);

                //список модификаций свойств в классе T
                var listModProp = Reflecting.GetListPropModified(itemStart, itemEnd);

                if (listModProp.Count > 0) 
                {
                    // The end-state item is stored, so callers see the new values together with
                    // the names of changed properties.
                    ListItemModifiedProp.Add(new ItemModifiedListProp<T>
                    {
                        Tcl = itemEnd,
                        ListPropMod = listModProp
                    });
                }
            }
        }

        private T Find(string id, IEnumerable<T> list)
        {
            foreach (T itemInternal in list)
            {
                string internalId = Reflecting.GetPropertyValue(itemInternal, "Id");
                if (id == internalId)
                    return itemInternal;
            }

            return default;
        }


        private void SetListDeleted()
        {
            // Помещает объекты, которые надо удалить в список ListItemDeleted
            foreach (T itemStart in ListStart)
            {
                //Список объектов listStart -  представляет список объектов, объявленный до сравнения
                string startId = Reflecting.GetPropertyValue(itemStart, "Id");
                if (startId == "") continue;

                bool res = this.IsAny(startId, ListEnd);

                if (!res)
                {
                    ListItemDeleted.Add(itemStart);
                }
                else
                {
                    _listItemNotDeleted.Add(itemStart);
                }
            }
        }
    }

    // Пример использования этого класса
    // У нас есть два списка объектов:
    // List<Student> listStart = ..
    // List<Student> listEnd = ..
    // listStart - представляет состояние списка студентов до начала работы над ним;
    // listEnd - представляет состояние списка студентов после окончания работы над ним;
    // Cоздаем обьект с типом параметра T=Student:
    // ReflectingComparison<Student> rc = new ReflectingComparison<Student>(listStart, listEnd);
    // Этот обьект rc представляет состояние тех списков listStart и listEnd , до тех пор , пока разработчик
    // не внесет любые изменения в эти списки
    // когда разработчик внес изменения в эти списки, то он должен вызвать функцию:
    // rc.SetLists();
    // Эта функция определит, какие объекты в списке listStart были удалены, какие объекты были добавлены и в каких объектах в поля были внесены изменения . 
}
