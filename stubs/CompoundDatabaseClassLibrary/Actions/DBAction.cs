// Stand-in for the outside library CompoundDatabaseClassLibrary: the actions that DBUpdater runs
// against the database. Each inserts, updates or deletes rows of one table with the values in its
// Data; a value that is another action, or that action's Data, stands for the key of the row
// that action wrote.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CompoundDatabaseClassLibrary.Actions
{
    /// <summary>
    /// The column values of an action.
    /// </summary>
    public class ActionData
    {
        private Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// The value for column: a value, or another action standing for its row's key.
        /// </summary>
        public object this[string column]
        {
            get
            {
                return FindData(column);
            }
            set
            {
                values[column] = value;
            }
        }

        /// <summary>
        /// The key of the row the action wrote, once it has run.
        /// </summary>
        public int Reference { get; internal set; }

        /// <summary>
        /// The action these are the values of.
        /// </summary>
        internal DBAction Owner { get; set; }

        /// <summary>
        /// The value given for column, or null when none was given.
        /// </summary>
        public object FindData(string column)
        {
            object value;
            values.TryGetValue(column, out value);
            return value;
        }

        internal IEnumerable<KeyValuePair<string, object>> Values
        {
            get
            {
                return values;
            }
        }
    }

    /// <summary>
    /// The column values of a method action.
    /// </summary>
    public class MethodData : ActionData
    {
    }

    /// <summary>
    /// The column values of an analysis action.
    /// </summary>
    public class AnalysisData : ActionData
    {
    }

    /// <summary>
    /// Base of the actions: an insert, update or delete of rows of one table.
    /// </summary>
    public abstract class DBAction
    {
        internal enum Kind
        {
            Insert,
            Update,
            Delete
        }

        private string table;
        private Kind kind;
        private ActionData data;
        private bool run = false;

        internal DBAction(string table, Kind kind)
            : this(table, kind, new ActionData())
        {
        }

        internal DBAction(string table, Kind kind, ActionData data)
        {
            this.table = table;
            this.kind = kind;
            this.data = data;
            data.Owner = this;
        }

        /// <summary>
        /// The column values of the action.
        /// </summary>
        public ActionData Data
        {
            get
            {
                return data;
            }
        }

        /// <summary>
        /// Runs the actions this one refers to, then this one, once. An insert takes the next free
        /// key; an update writes the values given into the row of the key given; a delete removes
        /// the row of the key given or, without a key, every row that has all the values given.
        /// </summary>
        internal void Run(CompoundDatabase db)
        {
            if (run)
            {
                return;
            }
            run = true;

            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> value in data.Values)
            {
                DBAction other = value.Value is ActionData ? ((ActionData)value.Value).Owner : value.Value as DBAction;
                if (other != null)
                {
                    other.Run(db);
                }
                values[value.Key] = other != null ? other.Data.Reference : value.Value;
            }

            string key = db.KeyOf(table);
            if (kind == Kind.Insert)
            {
                data.Reference = db.Insert(table, values);
                return;
            }
            if (values.ContainsKey(key))
            {
                data.Reference = Convert.ToInt32(values[key]);
                System.Data.DataRow row = db.Find(table, data.Reference);
                if (row != null && kind == Kind.Update)
                {
                    CompoundDatabase.Write(row, values);
                }
                else if (row != null)
                {
                    row.Delete();
                }
            }
            else if (kind == Kind.Delete)
            {
                List<KeyValuePair<string, object>> columns = values.ToList();
                foreach (System.Data.DataRow row in db.Rows(table).Where(r => columns.Count > 0 && columns.All(c => r.Table.Columns.Contains(c.Key) && r[c.Key].Equals(Convert.ChangeType(c.Value, r.Table.Columns[c.Key].DataType)))).ToList())
                {
                    row.Delete();
                }
            }
            else
            {
                throw new ArgumentException("An update of " + table + " needs its key " + key);
            }
        }
    }
}
