// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.EditorInput): selection filters, selection sets and results,
// with the DXF filter and AutoCAD wildcard matching evaluated here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.EditorInput
{
    public sealed class SelectionFilter
    {
        readonly TypedValue[] values;

        public SelectionFilter(TypedValue[] value)
        {
            values = (TypedValue[])value.Clone();
        }

        // The list is an implied AND; -4 "<and" "<or" open groups that "and>" "or>" close.
        internal bool Matches(Entity entity)
        {
            int i = 0;
            return Group(entity, ref i, null, "and");
        }

        bool Group(Entity e, ref int i, string close, string op)
        {
            var results = new List<bool>();
            while (i < values.Length)
            {
                TypedValue tv = values[i];
                if (tv.TypeCode == (int)DxfCode.Operator)
                {
                    string text = ((string)tv.Value).Trim().ToLowerInvariant();
                    i++;
                    if (text.StartsWith("<"))
                    {
                        string name = text.Substring(1);
                        results.Add(Group(e, ref i, name + ">", name));
                        continue;
                    }
                    if (text == close) break;
                    throw new Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput: filter operator " + tv.Value);
                }
                results.Add(Test(e, tv));
                i++;
            }
            // Only "or" groups are an OR here. Groups opened by "<not" or "<xor" are evaluated as
            // an AND, whereas AutoCAD negates the single operand of NOT and requires exactly one
            // of the two XOR operands to match.
            return op == "or" ? results.Contains(true) : !results.Contains(false);
        }

        static bool Test(Entity e, TypedValue tv)
        {
            string pattern = Convert.ToString(tv.Value, System.Globalization.CultureInfo.InvariantCulture);
            switch (tv.TypeCode)
            {
                case 0:
                    return Wildcard.Match(e.GetRXClass().DxfName, pattern);
                case 6:
                    return Wildcard.Match(e.Linetype, pattern);
                case 8:
                    return Wildcard.Match(e.Layer, pattern);
                case 100:
                    for (RXClass c = e.GetRXClass(); c != null; c = c.MyParent)
                        if (Wildcard.Match(c.Name, pattern)) return true;
                    return false;
                case 410:
                    return Wildcard.Match(e.LayoutName, pattern);
                // Only group codes 0, 6, 8, 100 and 410 are tested, and any other code throws.
                // AutoCAD also filters on other group codes, such as 62 for colour.
                default:
                    throw new Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput: filter code " + tv.TypeCode);
            }
        }
    }

    // AutoCAD wildcards, case-insensitive: # digit, @ letter, . other character, * any run, ? any character,
    // ~ (leading) not, [...] and [~...] character sets, ` escapes, and , between alternatives.
    internal static class Wildcard
    {
        static readonly Dictionary<string, Regex> cache = new Dictionary<string, Regex>();

        public static bool Match(string text, string pattern)
        {
            if (pattern == null) return false;
            Regex regex;
            lock (cache)
            {
                if (!cache.TryGetValue(pattern, out regex))
                {
                    regex = new Regex(ToRegex(pattern), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline);
                    cache[pattern] = regex;
                }
            }
            return regex.IsMatch(text ?? "");
        }

        static string ToRegex(string pattern)
        {
            var alternatives = new List<string>();
            var sb = new StringBuilder();
            bool negate = false, start = true;
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (start && c == '~')
                {
                    negate = true;
                    start = false;
                    continue;
                }
                start = false;
                switch (c)
                {
                    case ',':
                        alternatives.Add(Item(sb.ToString(), negate));
                        sb.Clear();
                        negate = false;
                        start = true;
                        break;
                    case '`':
                        if (i + 1 < pattern.Length) sb.Append(Regex.Escape(pattern[++i].ToString()));
                        break;
                    case '#':
                        sb.Append("[0-9]");
                        break;
                    case '@':
                        sb.Append(@"\p{L}");
                        break;
                    case '.':
                        sb.Append(@"[^\p{L}\p{N}]");
                        break;
                    case '*':
                        sb.Append(".*");
                        break;
                    case '?':
                        sb.Append('.');
                        break;
                    case '[':
                        {
                            int end = pattern.IndexOf(']', i + 1);
                            if (end < 0)
                            {
                                sb.Append(@"\[");
                                break;
                            }
                            string set = pattern.Substring(i + 1, end - i - 1);
                            bool not = set.StartsWith("~");
                            if (not) set = set.Substring(1);
                            sb.Append(not ? "[^" : "[");
                            foreach (char s in set) sb.Append(s == '\\' || s == '^' || s == '[' || s == ']' ? "\\" + s : s.ToString());
                            sb.Append(']');
                            i = end;
                            break;
                        }
                    default:
                        sb.Append(Regex.Escape(c.ToString()));
                        break;
                }
            }
            alternatives.Add(Item(sb.ToString(), negate));
            return "^(?:" + string.Join("|", alternatives) + ")$";
        }

        static string Item(string regex, bool negate) => negate ? "(?!(?:" + regex + ")$).*" : "(?:" + regex + ")";
    }

    public class SelectedObject
    {
        internal SelectedObject(ObjectId objectId)
        {
            ObjectId = objectId;
        }

        public ObjectId ObjectId { get; }
    }

    public abstract class SelectionSet : IEnumerable
    {
        public abstract int Count { get; }
        public abstract SelectedObject this[int index] { get; }
        public abstract ObjectId[] GetObjectIds();

        public static SelectionSet FromObjectIds(ObjectId[] ids) => new IdSelectionSet(ids);

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return this[i];
        }
    }

    internal sealed class IdSelectionSet : SelectionSet
    {
        readonly ObjectId[] ids;

        public IdSelectionSet(ObjectId[] ids)
        {
            this.ids = (ObjectId[])ids.Clone();
        }

        public override int Count => ids.Length;
        public override SelectedObject this[int index] => new SelectedObject(ids[index]);
        public override ObjectId[] GetObjectIds() => (ObjectId[])ids.Clone();
    }

    public sealed class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }
        public SelectionSet Value { get; }

        public override string ToString() => "(" + Status + "," + (Value == null ? "" : Value.Count.ToString()) + ")";
    }
}
