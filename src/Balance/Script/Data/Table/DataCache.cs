/*
 * Loads a fixed set of game tables and serves lookups on them. Each table is held as a
 * GameTable<T> in a dictionary keyed by the simple name of T. Init loads the tables one after
 * another and yields before each load, so a coroutine runner can spread the work over several
 * steps. After the last load it sorts the map rows by id. Every lookup method finds the table
 * through typeof(T).Name, so Init must have loaded T before any call for T.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tools;
using PelbeRio.Config;
using UnityEngine;
using PelbeRio;

namespace Table
{
    public static class DataCache
    {
        /// <summary>
        /// Folder that LoadTable passes to GameTable.Load when it gets no path of its own; Init
        /// sets it.
        /// </summary>
        static string _path;
        /// <summary>
        /// Keys ignore case, and a later load of the same type name replaces the earlier table.
        /// </summary>
        static Dictionary<string, System.Object> _tables;

        public static IEnumerator Init(string path = "data/")
        {
            _path = path;
            _tables = new Dictionary<string, System.Object>(StringComparer.InvariantCultureIgnoreCase);

            // Each yield hands control back, so each table load falls in a separate step of the
            // enumerator.
            yield return 0;
            LoadTable<TableUpgrade>();
            yield return 0;
            LoadTable<TableLottery>();
            yield return 0;
            LoadTable<TableMap>();
            yield return 0;
            LoadTable<TableBuild>();
            yield return 0;
            LoadTable<TableMonster>();
            yield return 0;
            LoadTable<TableItem>();
            yield return 0;
            LoadTable<TableEgg>();
            yield return 0;
            LoadTable<TableShop>();
            yield return 0;
            LoadTable<TableGene>();
            yield return 0;
            LoadTable<TableGift>();
            yield return 0;
            LoadTable<TableTip>();
            yield return 0;
            TableLoadEnd();
        }

        static void TableLoadEnd()
        {
            // Sorts in place on the list the table holds, so later GetTable<TableMap> calls see
            // ascending ids; for ids 3 and 1 the comparison gives 2, which puts 1 first.
            GetTable<TableMap>().Sort((a, b) => { return a.id - b.id; });
        }

        /// <summary>
        /// A null or empty path falls back to _path.
        /// </summary>
        public static void LoadTable<T>(string path=null)
        {
            if (string.IsNullOrEmpty(path))
            {
                path = _path;
            }
            GameTable<T> table = new GameTable<T>();
            table.Load(path);
			Type type = typeof(T);
			_tables[type.Name] = table;
        }

        /// <summary>
        /// Gives default(T) when the stored entry is not a GameTable&lt;T&gt;; otherwise table.Get
        /// picks the row.
        /// </summary>
        public static T GetTableData<T>(Predicate<T> match)
        {
            Type type = typeof(T);
            GameTable<T> table = _tables[type.Name] as GameTable<T>;
            if (table == null)
            {
                return default(T);
            }
            return table.Get(match);
        }

        /// <summary>
        /// Walks _list in order and collects every row that matches into a new list, which is empty
        /// if nothing matches.
        /// </summary>
        public static List<T> GetTableDataList<T>(Predicate<T> match)
        {
            List<T> list = new List<T>();
			Type type = typeof(T);
			GameTable<T> table = _tables[type.Name] as GameTable<T>;
			if (table != null)
			{
				foreach (var item in table._list)
				{
                    if(match(item))
					    list.Add(item);
				}
			}
            return list;
        }

        public static List<T> GetTable<T>()
        {
            Type type = typeof(T);
            GameTable<T> table = _tables[type.Name] as GameTable<T>;
            return table._list;
        }

        /// <summary>
        /// Gives 0 when the stored entry is not a GameTable&lt;T&gt;.
        /// </summary>
        public static int GetItemIndex<T>(Predicate<T> match)
        {
            Type type = typeof(T);
            GameTable<T> table = _tables[type.Name] as GameTable<T>;
            if (table != null)
            {
                return table.GetIndex(match);
            }
            return 0;
        }
    }
}
