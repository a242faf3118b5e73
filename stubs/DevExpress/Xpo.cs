// Stand-in for DevExpress XPO (persistent objects, collections, criteria) and BaseImpl's FileData.
// A plain in-memory replacement written from this project's callers: every Session of one
// application reads and writes one shared list of objects; criteria are parsed and evaluated here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;

namespace DevExpress.Xpo.DB
{
    public enum SortingDirection { Ascending, Descending }
}

namespace DevExpress.Xpo
{
    public class Session
    {
        readonly List<object> store;

        public Session(List<object> store) { this.store = store; }

        internal void Add(object obj) { store.Add(obj); }
        internal List<object> Objects(Type type) { return store.Where(type.IsInstanceOfType).ToList(); }

        /// <summary>The key of an object is its Oid property.</summary>
        internal static object KeyOf(object obj)
        {
            // Only a property named Oid counts as the key; XPO takes the key member from the class
            // metadata, such as one marked with the Key attribute, whatever its name.
            return obj == null ? null : obj.GetType().GetProperty("Oid")?.GetValue(obj);
        }

        public object GetObjectByKey(Type type, object key)
        {
            return key == null ? null : Objects(type).FirstOrDefault(o => key.Equals(KeyOf(o)));
        }

        public T GetObjectByKey<T>(object key) { return (T)GetObjectByKey(typeof(T), key); }
    }

    public class XPLiteObject
    {
        readonly Dictionary<string, object> collections = new Dictionary<string, object>();

        /// <summary>A new object joins its session's store at once.</summary>
        public XPLiteObject(Session session)
        {
            Session = session;
            // In XPO a new object reaches the data store only after Save and a commit; here it
            // joins the shared list at once, so every session of the application sees it.
            session.Add(this);
        }

        public Session Session { get; }

        /// <summary>The object's own association collection of that name.</summary>
        protected XPCollection<T> GetCollection<T>(string propertyName)
        {
            object collection;
            if (!collections.TryGetValue(propertyName, out collection))
            {
                // The list starts empty and is filled only by Add; XPO loads an association
                // collection from the objects whose reference points back at this one and keeps
                // both ends in step.
                collections[propertyName] = collection = new XPCollection<T>();
            }
            return (XPCollection<T>)collection;
        }
    }

    public class SortProperty
    {
        public SortProperty(string propertyName, SortingDirection direction)
        {
            PropertyName = propertyName;
            Direction = direction;
        }
        public string PropertyName { get; }
        public SortingDirection Direction { get; }
    }

    public class SortingCollection : List<SortProperty> { }

    /// <summary>
    /// Either a query (the session's objects of a type that fit a criteria, read anew each time)
    /// or an association list of its own. Sorting applies when the collection is read.
    /// </summary>
    public class XPCollection : IEnumerable
    {
        readonly Session session;
        readonly Type objectType;
        readonly CriteriaOperator criteria;
        readonly List<object> own;

        public XPCollection(Session session, Type objType, CriteriaOperator criteria, params SortProperty[] sortProperties)
        {
            this.session = session;
            objectType = objType;
            this.criteria = criteria;
            Sorting.AddRange(sortProperties ?? new SortProperty[0]);
        }

        internal XPCollection() { own = new List<object>(); }

        public SortingCollection Sorting { get; set; } = new SortingCollection();

        public int Count { get { return Items().Count; } }

        protected void AddObject(object obj) { own.Add(obj); }

        protected List<object> Items()
        {
            // Count and each enumeration rerun the query; XPO's XPCollection loads once and serves
            // the loaded objects until it is reloaded.
            IEnumerable<object> items = own ?? session.Objects(objectType).Where(o => criteria == null || criteria.Fit(o));
            foreach (SortProperty sort in Enumerable.Reverse(Sorting))
            {
                Func<object, object> key = o => CriteriaOperator.GetPath(o, sort.PropertyName);
                items = sort.Direction == SortingDirection.Ascending
                    ? items.OrderBy(key, CriteriaOperator.Comparer) : items.OrderByDescending(key, CriteriaOperator.Comparer);
            }
            return items.ToList();
        }

        public IEnumerator GetEnumerator() { return Items().GetEnumerator(); }
    }

    public class XPCollection<T> : XPCollection, IEnumerable<T>
    {
        public XPCollection(Session session, CriteriaOperator criteria, params SortProperty[] sortProperties)
            : base(session, typeof(T), criteria, sortProperties) { }

        internal XPCollection() { }

        public void Add(T obj) { AddObject(obj); }

        public new IEnumerator<T> GetEnumerator() { return Items().Cast<T>().GetEnumerator(); }
    }
}

namespace DevExpress.Data.Filtering
{
    /// <summary>
    /// Criteria text: = &gt; &lt; &gt;= &lt;= &lt;&gt;, &amp;&amp;, ||, parentheses, property paths A.B,
    /// 'text', numbers, True/False and ? parameters. Objects with an Oid compare by it; numbers and
    /// enums as numbers; anything else as invariant text ignoring case. A null makes a comparison false.
    /// </summary>
    public class CriteriaOperator
    {
        static readonly Regex TokenRegex = new Regex(@"\s*(?:(?<s>'(?:[^']|'')*')|(?<n>\d+(?:\.\d+)?)|(?<o>&&|\|\||<>|>=|<=|[=<>()?])|(?<i>[\p{L}_][\w.]*))");
        readonly Func<object, object> eval;

        CriteriaOperator(Func<object, object> eval) { this.eval = eval; }

        public bool Fit(object obj) { return true.Equals(eval(obj)); }

        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            return new CriteriaOperator(new Parser(criteria, parameters ?? new object[0]).Parse());
        }

        internal static object GetPath(object obj, string path)
        {
            foreach (string name in path.Split('.'))
            {
                if (obj == null) { return null; }
                System.Reflection.PropertyInfo property = obj.GetType().GetProperty(name);
                if (property == null) { throw new ArgumentException("No property " + name + " on " + obj.GetType().Name); }
                obj = property.GetValue(obj);
            }
            return obj;
        }

        static object Normalize(object value)
        {
            object key = DevExpress.Xpo.Session.KeyOf(value);
            if (key != null) { return key; }
            if (value is Enum) { return Convert.ToDecimal(Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()))); }
            if (value is bool || value is char || !(value is IConvertible) || value is string || value is DateTime) { return value; }
            return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        /// <summary>Null when either side is null.</summary>
        internal static int? Compare(object a, object b)
        {
            a = Normalize(a);
            b = Normalize(b);
            if (a == null || b == null) { return null; }
            if (a is decimal && b is decimal) { return ((decimal)a).CompareTo((decimal)b); }
            return string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, CompareOptions.IgnoreCase);
        }

        internal static readonly IComparer<object> Comparer = Comparer<object>.Create((a, b) => Compare(a, b) ?? (a == null ? (b == null ? 0 : -1) : 1));

        class Parser
        {
            readonly List<Match> tokens = new List<Match>();
            readonly object[] parameters;
            int pos, parameterIndex;

            public Parser(string text, object[] parameters)
            {
                this.parameters = parameters;
                int at = 0;
                for (Match m = TokenRegex.Match(text); m.Success && m.Index == at && m.Length > 0; m = m.NextMatch())
                {
                    tokens.Add(m);
                    at += m.Length;
                }
                if (text.Substring(at).Trim().Length > 0) { throw new FormatException("Cannot parse criteria at: " + text.Substring(at)); }
            }

            string Peek { get { return pos < tokens.Count ? tokens[pos].Value.Trim() : null; } }

            bool Take(string token)
            {
                if (Peek != token) { return false; }
                pos++;
                return true;
            }

            public Func<object, object> Parse()
            {
                Func<object, object> result = Or();
                // XPO's criteria language also takes words such as And, Or and Not; here such a
                // word is read as a property path or left over, and the parse fails with a
                // FormatException.
                if (Peek != null) { throw new FormatException("Unexpected " + Peek); }
                return result;
            }

            Func<object, object> Or()
            {
                Func<object, object> left = And();
                while (Take("||"))
                {
                    Func<object, object> l = left, r = And();
                    left = o => true.Equals(l(o)) || true.Equals(r(o));
                }
                return left;
            }

            Func<object, object> And()
            {
                Func<object, object> left = Comparison();
                while (Take("&&"))
                {
                    Func<object, object> l = left, r = Comparison();
                    left = o => true.Equals(l(o)) && true.Equals(r(o));
                }
                return left;
            }

            Func<object, object> Comparison()
            {
                Func<object, object> left = Operand();
                string op = Peek;
                if (!new[] { "=", "<>", ">", "<", ">=", "<=" }.Contains(op)) { return left; }
                pos++;
                Func<object, object> right = Operand();
                Func<int, bool> test;
                switch (op)
                {
                    case "=": test = c => c == 0; break;
                    case "<>": test = c => c != 0; break;
                    case ">": test = c => c > 0; break;
                    case "<": test = c => c < 0; break;
                    case ">=": test = c => c >= 0; break;
                    default: test = c => c <= 0; break;
                }
                return o =>
                {
                    int? c = Compare(left(o), right(o));
                    return c.HasValue && test(c.Value);
                };
            }

            Func<object, object> Operand()
            {
                if (pos >= tokens.Count) { throw new FormatException("Criteria ends too early"); }
                Match m = tokens[pos++];
                string text = m.Value.Trim();
                if (text == "(")
                {
                    Func<object, object> inner = Or();
                    if (!Take(")")) { throw new FormatException("Missing )"); }
                    return inner;
                }
                if (text == "?")
                {
                    object parameter = parameters[parameterIndex++];
                    return o => parameter;
                }
                if (m.Groups["s"].Success)
                {
                    string s = text.Substring(1, text.Length - 2).Replace("''", "'");
                    return o => s;
                }
                if (m.Groups["n"].Success)
                {
                    decimal n = decimal.Parse(text, CultureInfo.InvariantCulture);
                    return o => n;
                }
                if (m.Groups["i"].Success)
                {
                    if (string.Equals(text, "True", StringComparison.OrdinalIgnoreCase)) { return o => true; }
                    if (string.Equals(text, "False", StringComparison.OrdinalIgnoreCase)) { return o => false; }
                    return o => GetPath(o, text);
                }
                throw new FormatException("Unexpected " + text);
            }
        }
    }
}

namespace DevExpress.Persistent.BaseImpl
{
    public class FileData : DevExpress.Xpo.XPLiteObject
    {
        public FileData(DevExpress.Xpo.Session session) : base(session) { }
        public string FileName { get; set; }
        public byte[] Content { get; set; }
    }
}
