/*
 * Models a value that may be absent. Option<T> is a read-only collection holding either zero items
 * (None) or one non-null item (Some), so LINQ and foreach work on it directly. The static Option
 * class builds instances, mapping null or an empty Nullable to None and catching exceptions in
 * Try. Map, FlatMap, Filter and the GetOrElse methods chain on an Option without checking HasValue
 * by hand, and Try and Map route their results through Create so that a null becomes None.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace WELVALIA.Utilities.Collections
{
    public abstract class Option
    {
        public static Option<TOptionType> Create<TOptionType>(TOptionType t)
        {
            if (t == null)
                return new None<TOptionType>();

            return new Some<TOptionType>(t);
        }

        public static Option<TOptionType> Create<TOptionType>(Nullable<TOptionType> nullable)
            where TOptionType : struct
        {
            if (nullable.HasValue)
                return new Some<TOptionType>(nullable.Value);

            return new None<TOptionType>();
        }

        /// <summary>
        /// Catches every exception thrown by func, so any failure and a null result both end as
        /// None.
        /// </summary>
        public static Option<TOptionType> Try<TOptionType>(Func<TOptionType> func)
        {
            try
            {
                return Create(func());
            }
            catch
            {
                return new None<TOptionType>();
            }
        }

        public static Nullable<TNullableType> ToNullable<TNullableType>(Option<TNullableType> option)
            where TNullableType : struct
        {
            return option.HasValue ? (Nullable<TNullableType>)option.Value : (Nullable<TNullableType>)null;
        }
    }

    public abstract class Option<T> : ReadOnlyCollection<T>
    {
        protected Option()
            : base(new T[] { })
        {

        }

        /// <summary>
        /// Backs the collection with a one-item array; this check is what makes Some refuse null.
        /// </summary>
        protected Option(T t)
            : base(new T[] { t })
        {
            if (t == null)
                throw new ArgumentNullException();
        }

        public abstract bool HasValue { get; }

        public abstract T Value { get; }

        public Option<TNewType> Map<TNewType>(Func<T, TNewType> f)
        {
            if (!HasValue)
                return new None<TNewType>();

            // Going through Create means a null result of f becomes None rather than throwing in
            // Some's constructor.
            return Option.Create(f(Value));
        }

        public Option<TNewType> FlatMap<TNewType>(Func<T, Option<TNewType>> f)
        {
            if (!HasValue)
                return new None<TNewType>();

            return f(Value);
        }

        public Option<T> Filter(Func<T, bool> predicate)
        {
            // Where yields the single item or nothing, and HeadOption turns that into Some or
            // None.
            return this.Where(predicate).HeadOption();
        }

        public Option<T> OrElse(Func<Option<T>> f)
        {
            return !HasValue ? f() : this;
        }

        public T GetOrElse(Func<T> f)
        {
            return !HasValue ? f() : Value;
        }

        public T GetOrElseThrow<TExceptionType>()
            where TExceptionType : Exception, new()
        {
            // The lambda only runs on None, so an instance of TExceptionType is created and thrown
            // only when the value is absent.
            return GetOrElse(() => { throw Activator.CreateInstance<TExceptionType>(); });
        }
    }

    public class None<T> : Option<T>
    {
        public override bool HasValue
        {
            get { return false; }
        }

        public override T Value
        {
            // Reading Value on None always throws, so check HasValue or use GetOrElse first.
            get { throw new ArgumentOutOfRangeException(); }
        }

        public override string ToString()
        {
            return "None";
        }
    }

    public class Some<T> : Option<T>
    {
        private readonly T _value;

        public Some(T value)
            : base(value)
        {
            _value = value;
        }

        public override bool HasValue
        {
            get { return true; }
        }

        public override T Value
        {
            get { return _value; }
        }

        public override string ToString()
        {
            return string.Format("Some({0})", _value);
        }
    }
}
