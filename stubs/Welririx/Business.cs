// Stand-in for the Welririx framework (which cannot be had): business components over one in-memory store per running site.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
	public interface IBusinessComponent
	{
		bool ProcessCollectionsRecursively { get; set; }
		int CollectionMaxRecords { get; set; }
		bool IsDirty(string field);
		Result LoadByKey();
		Result Load();
		Result Add();
		Result Update();
		Result Delete();
		Result Clear();
		Result BeginTransaction(string name);
		Result CommitTransaction(string name);
		Result RollBackTransaction(string name);
	}

	public interface IBusinessCollection : IEnumerable
	{
		int Count { get; }
		object NewChild();
		Result Load();
		Result Load(DBOperativeCollection operatives);
		Result Update();
		Result FindByKey<T>(object key, ref T item);
		Result RemoveByKey(object key);
	}

	/// <summary>Finds the classes named by the module: by full name, or the class that an interface ICostGroup names (CostGroup).</summary>
	public static class Types
	{
		public static Type Find(string fullName)
		{
			Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
			if (type == null)
			{
				throw new TypeLoadException("No class " + fullName);
			}
			return type;
		}

		public static Type ClassOf(Type type)
		{
			return type.IsInterface ? type.Assembly.GetType(type.Namespace + "." + type.Name.Substring(1), true) : type;
		}

		/// <summary>The application part of a class's CommonIDs: Welririx.AssetManagement.LCA.Scenario gives AssetManagement.LCA.</summary>
		public static string Application(Type type)
		{
			return type.Namespace.Substring("Welririx.".Length);
		}
	}

	/// <summary>The in-memory store: one table of records per class, keys counting from 1 per class.</summary>
	internal static class Store
	{
		private static readonly object sync = new object();
		private static Dictionary<string, SortedDictionary<int, Dictionary<string, object>>> tables = new Dictionary<string, SortedDictionary<int, Dictionary<string, object>>>();
		private static Dictionary<string, int> lastKeys = new Dictionary<string, int>();
		private static readonly Dictionary<string, object[]> transactions = new Dictionary<string, object[]>();

		private static SortedDictionary<int, Dictionary<string, object>> Table(string type)
		{
			SortedDictionary<int, Dictionary<string, object>> table;
			if (!tables.TryGetValue(type, out table))
			{
				tables[type] = table = new SortedDictionary<int, Dictionary<string, object>>();
			}
			return table;
		}

		public static Dictionary<string, object> Get(string type, int key)
		{
			lock (sync)
			{
				Dictionary<string, object> record;
				return Table(type).TryGetValue(key, out record) ? new Dictionary<string, object>(record) : null;
			}
		}

		public static int NextKey(string type)
		{
			lock (sync)
			{
				int key;
				lastKeys.TryGetValue(type, out key);
				lastKeys[type] = ++key;
				return key;
			}
		}

		public static void Put(string type, int key, Dictionary<string, object> fields)
		{
			lock (sync)
			{
				Table(type)[key] = new Dictionary<string, object>(fields);
			}
		}

		public static void Delete(string type, int key)
		{
			lock (sync)
			{
				Table(type).Remove(key);
			}
		}

		public static List<Dictionary<string, object>> All(string type)
		{
			lock (sync)
			{
				return Table(type).Values.Select(r => new Dictionary<string, object>(r)).ToList();
			}
		}

		public static object[] Snapshot()
		{
			lock (sync)
			{
				var copy = tables.ToDictionary(t => t.Key, t => new SortedDictionary<int, Dictionary<string, object>>(
					t.Value.ToDictionary(r => r.Key, r => new Dictionary<string, object>(r.Value))));
				return new object[] { copy, new Dictionary<string, int>(lastKeys) };
			}
		}

		public static void Restore(object[] snapshot)
		{
			lock (sync)
			{
				tables = (Dictionary<string, SortedDictionary<int, Dictionary<string, object>>>)snapshot[0];
				lastKeys = (Dictionary<string, int>)snapshot[1];
			}
		}

		public static void Begin(string name)
		{
			lock (sync)
			{
				transactions[name] = Snapshot();
			}
		}

		public static Result End(string name, bool rollBack)
		{
			lock (sync)
			{
				object[] snapshot;
				if (!transactions.TryGetValue(name, out snapshot))
				{
					return new Result(0, "No transaction " + name + " is open.");
				}
				transactions.Remove(name);
				if (rollBack)
				{
					Restore(snapshot);
				}
				return Result.Success;
			}
		}
	}

	/// <summary>
	/// A business component: its fields by name, its key field, its parent references (stored as the parent's key,
	/// loaded when first read) and its child collections.
	/// </summary>
	public abstract class BusinessComponent : IBusinessComponent
	{
		private readonly string keyField;
		private Dictionary<string, object> fields = new Dictionary<string, object>();
		private readonly HashSet<string> dirty = new HashSet<string>();
		private readonly Dictionary<string, BusinessComponent> references = new Dictionary<string, BusinessComponent>();
		private readonly Dictionary<string, BusinessCollection> collections = new Dictionary<string, BusinessCollection>();
		private BusinessComponent owner;
		private string ownerField;
		private bool stored;

		/// <summary>The collection that holds this component, when one does.</summary>
		internal BusinessCollection Collection { get; set; }

		protected BusinessComponent(string keyField)
		{
			this.keyField = keyField;
		}

		public bool ProcessCollectionsRecursively { get; set; }
		public int CollectionMaxRecords { get; set; }

		internal int Key { get { return Get<int>(keyField); } set { Set(keyField, value); } }
		internal bool IsStored { get { return stored; } }
		private string TypeName { get { return GetType().FullName; } }

		/// <summary>The fields a user sees: the key first, then the class's own plain properties.</summary>
		internal IEnumerable<PropertyInfo> FieldProperties
		{
			get
			{
				return GetType().GetProperties().Where(p => p.DeclaringType == GetType() && p.GetIndexParameters().Length == 0
					&& (p.PropertyType.IsValueType || p.PropertyType == typeof(string))).OrderBy(p => p.Name == keyField ? 0 : 1);
			}
		}

		protected T Get<T>(string field)
		{
			if (owner != null && !stored && field != keyField && Key > 0)
			{
				LoadByKey();
			}
			object value;
			return fields.TryGetValue(field, out value) && value != null ? (T)value : default(T);
		}

		protected void Set(string field, object value)
		{
			object old;
			fields.TryGetValue(field, out old);
			if (!Equals(old, value))
			{
				dirty.Add(field);
				fields[field] = value;
				if (field == keyField && owner != null)
				{
					stored = false;
					owner.Set(ownerField, value);
				}
			}
		}

		/// <summary>The parent component that the field refers to by its key.</summary>
		protected T Reference<T>(string field) where T : class
		{
			int key = Get<int>(field);
			BusinessComponent reference;
			if (!references.TryGetValue(field, out reference) || reference.Key != key)
			{
				reference = (BusinessComponent)Activator.CreateInstance(Types.ClassOf(typeof(T)));
				reference.fields[reference.keyField] = key;
				reference.owner = this;
				reference.ownerField = field;
				references[field] = reference;
			}
			return reference as T;
		}

		/// <summary>The child collection whose items refer to this component by parentField; loaded when first read.</summary>
		protected T Children<T>(string field, string parentField) where T : BusinessCollection, new()
		{
			BusinessCollection collection;
			if (!collections.TryGetValue(field, out collection))
			{
				collections[field] = collection = new T();
				collection.Parent = this;
				collection.ParentField = parentField;
				if (stored || Key > 0)
				{
					collection.Load();
				}
			}
			return (T)collection;
		}

		internal void Fill(Dictionary<string, object> record)
		{
			fields = record;
			stored = true;
			dirty.Clear();
			references.Clear();
			collections.Clear();
		}

		internal void SetField(string field, object value)
		{
			Set(field, value);
		}

		/// <summary>A new component beside this one: in the same collection when it is in one.</summary>
		protected T NewSibling<T>() where T : BusinessComponent, new()
		{
			return Collection != null ? (T)Collection.NewChild() : new T();
		}

		/// <summary>Another stored component of this class has the same values in all the given fields.</summary>
		protected bool IsDuplicate(params string[] fieldNames)
		{
			return Store.All(TypeName).Any(r => !Equals(r[keyField], Key) && fieldNames.All(f =>
			{
				object mine;
				object theirs;
				fields.TryGetValue(f, out mine);
				r.TryGetValue(f, out theirs);
				return string.Equals(Convert.ToString(mine), Convert.ToString(theirs), StringComparison.OrdinalIgnoreCase);
			}));
		}

		public bool IsDirty(string field)
		{
			return dirty.Contains(field);
		}

		public Result LoadByKey()
		{
			Dictionary<string, object> record = Store.Get(TypeName, Key);
			if (record == null)
			{
				return Result.NoDataFound;
			}
			Fill(record);
			return Result.Success;
		}

		public Result Load()
		{
			return LoadByKey();
		}

		/// <summary>Checks the component before Add and Update save it; a failure stops the save.</summary>
		protected virtual Result BeforeSave()
		{
			return Result.Success;
		}

		public Result Add()
		{
			Result result = BeforeSave();
			if (!result.IsSuccess)
			{
				return result;
			}
			object[] snapshot = ProcessCollectionsRecursively ? Store.Snapshot() : null;
			int key = Store.NextKey(TypeName);
			fields[keyField] = key;
			Store.Put(TypeName, key, fields);
			stored = true;
			dirty.Clear();
			if (ProcessCollectionsRecursively)
			{
				foreach (BusinessCollection collection in collections.Values)
				{
					result += collection.Save(true);
				}
				if (!result.IsSuccess)
				{
					Store.Restore(snapshot);
					fields[keyField] = 0;
					stored = false;
				}
			}
			return result;
		}

		public Result Update()
		{
			if (Store.Get(TypeName, Key) == null)
			{
				return new Result(0, "There is no " + GetType().Name + " " + Key + " to update.");
			}
			Result result = BeforeSave();
			if (!result.IsSuccess)
			{
				return result;
			}
			Store.Put(TypeName, Key, fields);
			dirty.Clear();
			if (ProcessCollectionsRecursively)
			{
				foreach (BusinessCollection collection in collections.Values)
				{
					result += collection.Save(false);
				}
			}
			return result;
		}

		/// <summary>Deletes the component and, first, everything its collections hold.</summary>
		public Result Delete()
		{
			Result result = Result.Success;
			foreach (PropertyInfo property in GetType().GetProperties().Where(p => typeof(BusinessCollection).IsAssignableFrom(p.PropertyType)
				|| typeof(IBusinessCollection).IsAssignableFrom(p.PropertyType)))
			{
				foreach (BusinessComponent child in ((BusinessCollection)property.GetValue(this)).Items.ToList())
				{
					result += child.Delete();
				}
			}
			Store.Delete(TypeName, Key);
			stored = false;
			return result;
		}

		public Result Clear()
		{
			fields.Clear();
			dirty.Clear();
			references.Clear();
			collections.Clear();
			stored = false;
			return Result.Success;
		}

		public Result BeginTransaction(string name)
		{
			Store.Begin(name);
			return Result.Success;
		}

		public Result CommitTransaction(string name)
		{
			return Store.End(name, false);
		}

		public Result RollBackTransaction(string name)
		{
			return Store.End(name, true);
		}
	}

	/// <summary>A collection of components: the children of a parent component, or any that operatives select.</summary>
	public abstract class BusinessCollection : IBusinessCollection
	{
		private List<BusinessComponent> items = new List<BusinessComponent>();
		private readonly List<BusinessComponent> removed = new List<BusinessComponent>();

		internal BusinessComponent Parent { get; set; }
		internal string ParentField { get; set; }
		internal List<BusinessComponent> Items { get { return items; } }

		protected abstract Type ItemType { get; }

		/// <summary>The field the items are ordered by; by key when none.</summary>
		protected virtual string OrderField { get { return null; } }

		public int Count { get { return items.Count; } }

		public object NewChild()
		{
			BusinessComponent child = (BusinessComponent)Activator.CreateInstance(ItemType);
			child.Collection = this;
			if (Parent != null)
			{
				child.SetField(ParentField, Parent.Key);
			}
			items.Add(child);
			return child;
		}

		public Result Load()
		{
			DBOperativeCollection operatives = new DBOperativeCollection();
			operatives.Add(new IDOperativeByCommonID(Types.Application(ItemType), ItemType.Name + "." + ParentField, ComparisonOperator.Equal, Parent.Key));
			return Load(operatives);
		}

		public Result Load(DBOperativeCollection operatives)
		{
			string keyColumn = ItemType.Name + "." + ((BusinessComponent)Activator.CreateInstance(ItemType)).FieldProperties.First().Name;
			IEnumerable<BusinessComponent> loaded = Query.Run(Types.Application(ItemType), new[] { keyColumn }, operatives, true, 0)
				.Select(row => Store.Get(ItemType.FullName, (int)row[0])).Select(record =>
				{
					BusinessComponent item = (BusinessComponent)Activator.CreateInstance(ItemType);
					item.Fill(record);
					item.Collection = this;
					return item;
				});
			PropertyInfo order = OrderField == null ? null : ItemType.GetProperty(OrderField);
			if (order != null)
			{
				loaded = loaded.OrderBy(i => order.GetValue(i)).ThenBy(i => i.Key);
			}
			if (Parent != null && Parent.CollectionMaxRecords > 0)
			{
				loaded = loaded.Take(Parent.CollectionMaxRecords);
			}
			items = loaded.ToList();
			removed.Clear();
			return items.Count == 0 ? Result.NoDataFound : Result.Success;
		}

		/// <summary>Saves the items: new ones are added (all of them when the parent is new), the others updated, removed ones deleted.</summary>
		internal Result Save(bool addAll)
		{
			Result result = Result.Success;
			foreach (BusinessComponent item in items)
			{
				item.ProcessCollectionsRecursively = Parent != null && Parent.ProcessCollectionsRecursively;
				if (Parent != null)
				{
					item.SetField(ParentField, Parent.Key);
				}
				result += addAll || !item.IsStored ? item.Add() : item.Update();
			}
			foreach (BusinessComponent item in removed.Where(r => r.IsStored))
			{
				result += item.Delete();
			}
			removed.Clear();
			return result;
		}

		public Result Update()
		{
			return Save(false);
		}

		public Result FindByKey<T>(object key, ref T item)
		{
			BusinessComponent found = items.FirstOrDefault(i => i.Key == Converter.CastToInt(key));
			if (found == null)
			{
				return Result.NoDataFound;
			}
			item = (T)(object)found;
			return Result.Success;
		}

		public Result RemoveByKey(object key)
		{
			BusinessComponent found = items.FirstOrDefault(i => i.Key == Converter.CastToInt(key));
			return found == null ? Result.NoDataFound : RemoveAt(items.IndexOf(found));
		}

		internal Result RemoveAt(int index)
		{
			removed.Add(items[index]);
			items.RemoveAt(index);
			return Result.Success;
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}

	public class BusinessCollection<T> : BusinessCollection, IEnumerable<T> where T : class
	{
		protected override Type ItemType { get { return Types.ClassOf(typeof(T)); } }

		public T this[int index] { get { return Items[index] as T; } }

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return Items.Cast<T>().GetEnumerator();
		}
	}

	/// <summary>The components an applet works on, each under an id.</summary>
	public class CompList
	{
		private readonly Dictionary<string, object> components = new Dictionary<string, object>();

		public void Add(string typeName, string id)
		{
			components[id] = Activator.CreateInstance(Types.Find(typeName));
		}

		public T GetById<T>(string id) where T : class
		{
			object component;
			return components.TryGetValue(id, out component) ? component as T : null;
		}
	}
}
