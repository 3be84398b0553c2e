// Part of the stand-in for the 1.x MongoDB C# driver: the LINQ provider behind
// MongoCollection.AsQueryable. Each query runs with LINQ to objects on the documents read afresh
// from the collection file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MongoDB.Driver
{
    internal class CFileQuery<T> : IQueryable<T>
    {
        internal CFileQuery(IQueryProvider provider, Expression expression)
        {
            Provider = provider;
            Expression = expression ?? Expression.Constant(this);
        }

        public Type ElementType { get { return typeof(T); } }
        public Expression Expression { get; private set; }
        public IQueryProvider Provider { get; private set; }

        public IEnumerator<T> GetEnumerator()
        {
            return Provider.Execute<IEnumerable<T>>(Expression).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    internal class CFileQueryProvider<TDocument> : ExpressionVisitor, IQueryProvider
    {
        private readonly MongoCollection<TDocument> _collection;
        private IQueryable<TDocument> _documents;

        internal CFileQueryProvider(MongoCollection<TDocument> collection)
        {
            _collection = collection;
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return new CFileQuery<TElement>(this, expression);
        }

        public IQueryable CreateQuery(Expression expression)
        {
            return (IQueryable)Execute(expression);
        }

        public TResult Execute<TResult>(Expression expression)
        {
            return (TResult)Execute(expression);
        }

        /// <summary>
        /// Reads the documents, puts them in place of the collection in the expression and runs it.
        /// </summary>
        public object Execute(Expression expression)
        {
            _documents = _collection.FindAll().AsQueryable();
            var query = Visit(expression);
            return typeof(IQueryable).IsAssignableFrom(query.Type) ? _documents.Provider.CreateQuery(query) : _documents.Provider.Execute(query);
        }

        protected override Expression VisitConstant(ConstantExpression node)
        {
            return node.Value is CFileQuery<TDocument> ? _documents.Expression : node;
        }
    }
}
