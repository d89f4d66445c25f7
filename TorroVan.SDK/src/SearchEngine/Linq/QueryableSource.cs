/*
 * Makes an orderable LINQ source of TData whose enumeration passes its stored expression to the
 * provider's Execute. The parameterless constructor creates a root whose expression is a constant
 * of itself, with its own QueryProvider. The other constructor takes both and checks that the
 * expression yields IQueryable of TData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace TorroVan.SDK.SearchEngine.Linq
{
    public class QueryableSource<TData> : IDisposable, IOrderedQueryable<TData>
    {
        public Type ElementType
        {
            get
            {
                return typeof(TData);
            }
        }

        public Expression Expression { get; private set; }

        public IQueryProvider Provider { get; private set; }

        public QueryableSource()
        {
            this.Provider = new QueryProvider();
            this.Expression = Expression.Constant(this);
        }

        public QueryableSource(QueryProvider MyProvider, Expression MyExpression)
        {
            if (MyProvider == null)
            {
                throw new ArgumentNullException("MyProvider");
            }

            if (MyExpression == null)
            {
                throw new ArgumentNullException("MyExpression");
            }

            // Rejects, for example, an expression typed IQueryable<object> when TData is string.
            if (!typeof(IQueryable<TData>).IsAssignableFrom(MyExpression.Type))
            {
                throw new ArgumentOutOfRangeException("MyExpression");
            }

            this.Provider = MyProvider;
            this.Expression = MyExpression;
        }

        public IEnumerator<TData> GetEnumerator()
        {

            // Nothing runs until enumeration, and each call executes the expression again through
            // the provider.
            return this.Provider.Execute<IEnumerable<TData>>(this.Expression).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {

            return this.Provider.Execute<IEnumerable>(this.Expression).GetEnumerator();
        }

        public void Dispose()
        {

        }
    }
}
