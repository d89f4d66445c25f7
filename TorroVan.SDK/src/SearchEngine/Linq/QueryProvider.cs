/*
 * Implements a LINQ query provider. QueryProvider wraps expression trees in QueryableSource<T>
 * instances and passes execution to QueryContext.Execute. The non-generic CreateQuery gets the
 * element type from TypeSystem, which searches the expression's type for an IEnumerable<T> it
 * implements. Execution first rejects any expression that is not a method call, then asks an
 * InnermostWhereFinder for a Where call and takes its predicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace TorroVan.SDK.SearchEngine.Linq
{
	public class QueryContext
	{
		internal static object Execute(Expression MyExpression, bool IsEnumerable)
		{
			// If the expression tree is a MethodCallExpression, then it 
			// is a call to a query operator.
			if (!IsQueryOverDataSource(MyExpression))
			{
				throw new InvalidProgramException("No query over the data source was specified.");
			}

			// Find the call to Where() and get the lambda expression predicate.
			InnermostWhereFinder whereFinder = new InnermostWhereFinder();
			MethodCallExpression whereExpression = whereFinder.GetInnermostWhere(MyExpression);
			// Queryable.Where passes its predicate as a quoted lambda, so argument 1 is a Quote
			// UnaryExpression whose Operand is the LambdaExpression.
			LambdaExpression lambdaExpression = whereExpression == null ? null : (LambdaExpression)((UnaryExpression)whereExpression.Arguments[1]).Operand;
			return null;
		}

		private static bool IsQueryOverDataSource(Expression MyExpression)
		{
			// If expression represents an unqueried IQueryable data source instance, 
			// expression is of type ConstantExpression, not MethodCallExpression. 
			return (MyExpression is MethodCallExpression);
		}
	}

	internal static class TypeSystem
	{
		static Type FindIEnumerable(Type QueriedType)
		{
			// String is excluded because it implements IEnumerable<char>; without this check a
			// string would be treated as a sequence of characters.
			if (QueriedType == null || QueriedType == typeof(string))
			{
				return null;
			}

			if (QueriedType.IsArray)
			{
				return typeof(IEnumerable<>).MakeGenericType(QueriedType.GetElementType());
			}

			if (QueriedType.IsGenericType)
			{
				foreach (Type aType in QueriedType.GetGenericArguments())
				{
					Type intType = typeof(IEnumerable<>).MakeGenericType(aType);
					if (intType.IsAssignableFrom(QueriedType))
					{
						return intType;
					}
				}
			}

			// Interfaces are searched recursively. For example, Dictionary<K,V> fails the
			// generic-argument test above, since neither IEnumerable<K> nor IEnumerable<V> is
			// assignable, and is resolved here through IEnumerable<KeyValuePair<K,V>>.
			Type[] interfaces = QueriedType.GetInterfaces();
			if (interfaces != null && interfaces.Length > 0)
			{
				foreach (Type type in interfaces)
				{
					Type elemType = FindIEnumerable(type);
					if (elemType != null)
					{
						return elemType;
					}
				}
			}

			if (QueriedType.BaseType != null && QueriedType.BaseType != typeof(object))
			{
				return FindIEnumerable(QueriedType.BaseType);
			}

			return null;
		}

		internal static Type GetElementType(Type seqType)
		{
			Type elemType = FindIEnumerable(seqType);
			if (elemType == null)
			{
				return seqType;
			}
			// For example, IQueryable<Customer> yields Customer, and a type with no IEnumerable<T>
			// comes back unchanged.
			return elemType.GetGenericArguments()[0];
		}
	}

	public class QueryProvider : IQueryProvider
	{
		public IQueryable CreateQuery(Expression MyExpression)
		{
			Type QueriedType = TypeSystem.GetElementType(MyExpression.Type);
			try
			{
				return (IQueryable)Activator.CreateInstance(typeof(QueryableSource<>).MakeGenericType(QueriedType), new object[] { this, MyExpression });
			}
			catch (System.Reflection.TargetInvocationException tie)
			{
				// Activator wraps constructor exceptions in TargetInvocationException, so
				// rethrowing the inner one gives callers the constructor's own exception type.
				throw tie.InnerException;
			}
		}

		public IQueryable<TResult> CreateQuery<TResult>(Expression MyExpression)
		{
			return new QueryableSource<TResult>(this, MyExpression);
		}

		public object Execute(Expression MyExpression)
		{
			return QueryContext.Execute(MyExpression, false);
		}

		public TResult Execute<TResult>(Expression MyExpression)
		{
			// Matches by type name only, so TResult = IEnumerable<Customer> gives true, while
			// List<Customer> or int gives false.
			bool IsEnumerable = (typeof(TResult).Name == "IEnumerable`1");
			return (TResult)QueryContext.Execute(MyExpression, IsEnumerable);
		}
	}
}
