// Stand-in for the Welririx framework (which cannot be had): search operatives, evaluated over the in-memory store.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Welririx.Core.Business;

namespace Welririx.Core.Data
{
	public enum ComparisonOperator
	{
		Equal,
		Equals,
		GreaterThanEquals,
		Like,
		Contains,
		IsNull,
		IsInTheList
	}

	public enum Concatinator
	{
		And,
		Or
	}

	public abstract class DBOperative
	{
		internal Concatinator Concatinator { get; set; }

		internal abstract bool Evaluate(Dictionary<string, BusinessComponent> row);

		internal abstract void CollectEntities(Dictionary<string, Type> entities);
	}

	/// <summary>
	/// A condition on a CommonID (Entity.Path, e.g. Scenario.Analysis.AnalysisName) of an application's entity; the value
	/// is a literal, another CommonID (a join) or a sub-query. With no operator it names a column.
	/// </summary>
	public class IDOperativeByCommonID : DBOperative
	{
		private readonly ComparisonOperator comparison;
		private readonly object value;

		internal string Entity { get; private set; }
		internal string[] Path { get; private set; }
		internal Type EntityType { get; private set; }

		public IDOperativeByCommonID(string application, string commonID) : this(application, commonID, ComparisonOperator.Equal, null)
		{
		}

		public IDOperativeByCommonID(string application, string commonID, ComparisonOperator comparison) : this(application, commonID, comparison, null)
		{
		}

		public IDOperativeByCommonID(string application, string commonID, ComparisonOperator comparison, object value)
		{
			string[] parts = commonID.Split('.');
			Entity = parts[0];
			Path = parts.Skip(1).ToArray();
			EntityType = Types.Find("Welririx." + application + "." + Entity);
			this.comparison = comparison;
			this.value = value;
		}

		internal object Resolve(Dictionary<string, BusinessComponent> row)
		{
			object current = row[Entity];
			foreach (string field in Path)
			{
				System.Reflection.PropertyInfo property = current.GetType().GetProperty(field);
				if (property == null)
				{
					throw new ArgumentException(current.GetType().Name + " has no field " + field);
				}
				current = property.GetValue(current);
				if (current == null)
				{
					return null;
				}
			}
			BusinessComponent reference = current as BusinessComponent;
			return reference != null ? reference.Key : current;
		}

		internal override void CollectEntities(Dictionary<string, Type> entities)
		{
			entities[Entity] = EntityType;
			IDOperativeByCommonID join = value as IDOperativeByCommonID;
			if (join != null)
			{
				join.CollectEntities(entities);
			}
		}

		internal override bool Evaluate(Dictionary<string, BusinessComponent> row)
		{
			object left = Resolve(row);
			IDOperativeByCommonID join = value as IDOperativeByCommonID;
			object right = join != null ? join.Resolve(row) : value;
			switch (comparison)
			{
				case ComparisonOperator.IsNull:
					return left == null;
				case ComparisonOperator.IsInTheList:
					return ((DBSubQuery)value).Values().Any(v => Compare(left, v) == 0);
				case ComparisonOperator.GreaterThanEquals:
					return Compare(left, right) >= 0;
				case ComparisonOperator.Like:
					string pattern = "^" + Regex.Escape(Convert.ToString(right)).Replace("\\*", ".*").Replace("%", ".*");
					return left != null && Regex.IsMatch(Converter.ToText(left), pattern, RegexOptions.IgnoreCase);
				case ComparisonOperator.Contains:
					return left != null && Converter.ToText(left).IndexOf(Converter.ToText(right), StringComparison.OrdinalIgnoreCase) >= 0;
				default:
					return Compare(left, right) == 0;
			}
		}

		/// <summary>Compares numbers (and enums and keys) as numbers, dates as dates, the rest as text ignoring case; null is unlike anything.</summary>
		private static int? Compare(object left, object right)
		{
			if (left == null || right == null)
			{
				return null;
			}
			if (IsNumber(left) && IsNumber(right))
			{
				return Convert.ToDecimal(left).CompareTo(Convert.ToDecimal(right));
			}
			if (left is DateTime && right is DateTime)
			{
				return ((DateTime)left).CompareTo((DateTime)right);
			}
			return string.Compare(Converter.ToText(left), Converter.ToText(right), StringComparison.OrdinalIgnoreCase);
		}

		private static bool IsNumber(object value)
		{
			return value is int || value is long || value is decimal || value is double || value is Enum;
		}
	}

	/// <summary>Operatives joined by the inner concatinator, joined to those before it by the outer one.</summary>
	public class IDOpNestCollection : DBOperative
	{
		private readonly DBOperativeCollection operatives;
		private readonly Concatinator inner;

		public IDOpNestCollection(DBOperativeCollection operatives, Concatinator inner, Concatinator outer)
		{
			this.operatives = operatives;
			this.inner = inner;
			Concatinator = outer;
		}

		internal override bool Evaluate(Dictionary<string, BusinessComponent> row)
		{
			return inner == Concatinator.Or ? operatives.Any(o => o.Evaluate(row)) : operatives.All(o => o.Evaluate(row));
		}

		internal override void CollectEntities(Dictionary<string, Type> entities)
		{
			operatives.CollectEntities(entities);
		}
	}

	/// <summary>The values of the selected CommonID over the rows that the where operatives keep.</summary>
	public class DBSubQuery
	{
		private readonly DBOperativeCollection select;
		private readonly DBOperativeCollection where;

		public DBSubQuery(DBOperativeCollection select, DBOperativeCollection where, DBOperativeCollection orderBy, DBOperativeCollection groupBy)
		{
			this.select = select;
			this.where = where;
		}

		internal IEnumerable<object> Values()
		{
			IDOperativeByCommonID column = (IDOperativeByCommonID)select[0];
			return Query.Run(Types.Application(column.EntityType), new[] { column.Entity + "." + string.Join(".", column.Path) }, where, true, 0).Select(r => r[0]);
		}
	}

	public class DBOperativeCollection : Collection<DBOperative>
	{
		/// <summary>Adds the condition p.Path == value on the entity T names.</summary>
		public void Add<T>(Expression<Func<T, bool>> condition)
		{
			BinaryExpression equal = (BinaryExpression)condition.Body;
			List<string> path = new List<string>();
			for (MemberExpression member = equal.Left as MemberExpression; member != null; member = member.Expression as MemberExpression)
			{
				path.Insert(0, member.Member.Name);
			}
			object value = Expression.Lambda(equal.Right).Compile().DynamicInvoke();
			Type type = Types.ClassOf(typeof(T));
			Add(new IDOperativeByCommonID(Types.Application(type), type.Name + "." + string.Join(".", path), ComparisonOperator.Equal, value));
		}

		internal bool Evaluate(Dictionary<string, BusinessComponent> row)
		{
			bool kept = true;
			foreach (DBOperative operative in this)
			{
				kept = operative.Concatinator == Concatinator.Or ? kept || operative.Evaluate(row) : kept && operative.Evaluate(row);
			}
			return kept;
		}

		internal void CollectEntities(Dictionary<string, Type> entities)
		{
			foreach (DBOperative operative in this)
			{
				operative.CollectEntities(entities);
			}
		}
	}

	/// <summary>Runs a search: every combination of the stored components of the entities named, kept by the operatives.</summary>
	internal static class Query
	{
		public static List<object[]> Run(string application, IList<string> columns, DBOperativeCollection where, bool distinct, int maxRecords)
		{
			Dictionary<string, Type> entities = new Dictionary<string, Type>();
			List<IDOperativeByCommonID> selected = columns.Select(c => new IDOperativeByCommonID(application, c)).ToList();
			selected.ForEach(c => c.CollectEntities(entities));
			if (where != null)
			{
				where.CollectEntities(entities);
			}
			List<object[]> rows = new List<object[]>();
			HashSet<string> seen = new HashSet<string>();
			foreach (Dictionary<string, BusinessComponent> row in Combinations(entities.ToList(), 0, new Dictionary<string, BusinessComponent>()))
			{
				if (where != null && !where.Evaluate(row))
				{
					continue;
				}
				object[] values = selected.Select(c => c.Resolve(row)).ToArray();
				if (distinct && !seen.Add(string.Join("\u0001", values.Select(v => Converter.ToText(v)))))
				{
					continue;
				}
				rows.Add(values);
				if (maxRecords > 0 && rows.Count >= maxRecords)
				{
					break;
				}
			}
			return rows;
		}

		private static IEnumerable<Dictionary<string, BusinessComponent>> Combinations(List<KeyValuePair<string, Type>> entities, int index, Dictionary<string, BusinessComponent> row)
		{
			if (index == entities.Count)
			{
				yield return row;
				yield break;
			}
			foreach (Dictionary<string, object> record in Store.All(entities[index].Value.FullName))
			{
				BusinessComponent component = (BusinessComponent)Activator.CreateInstance(entities[index].Value);
				component.Fill(record);
				row[entities[index].Key] = component;
				foreach (Dictionary<string, BusinessComponent> full in Combinations(entities, index + 1, row))
				{
					yield return full;
				}
			}
		}
	}
}
