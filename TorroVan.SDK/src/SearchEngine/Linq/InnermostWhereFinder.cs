/*
 * Walks a query expression down its chain of source arguments and returns the deepest call named
 * Where, or null when none is reached.
 */
using System.Linq.Expressions;

namespace TorroVan.SDK.SearchEngine.Linq
{
    internal class InnermostWhereFinder : ExpressionVisitor
    {
        private MethodCallExpression innermostWhereExpression;

        public MethodCallExpression GetInnermostWhere(Expression MyExpression)
        {
            this.Visit(MyExpression);
            return this.innermostWhereExpression;
        }

        protected override Expression VisitMethodCall(MethodCallExpression MyExpression)
        {
            if (MyExpression.Method.Name == "Where")
            {
                this.innermostWhereExpression = MyExpression;
            }

            // Only the source argument is followed, so each deeper Where overwrites the field.
            this.Visit(MyExpression.Arguments[0]);

            return MyExpression;
        }
    }
}
