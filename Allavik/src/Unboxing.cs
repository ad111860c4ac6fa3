/*
 * Converts boxed objects to T through three delegates that are chosen once for each closed T by
 * reflection when the static fields are initialized. Unbox, TryUnbox and UnboxAs only forward to
 * these cached delegates. Each factory checks whether T is a closed Nullable<> and, if so, binds a
 * generic helper to its underlying type; otherwise it uses a reference or plain-value path. Any
 * value that InfrastructureExtensions.IsValueNull reports as absent is treated as null before
 * conversion.
 */
using System;
using System.Reflection;

namespace Allavik
{
    /// <summary>
    /// 박싱된 개체를 형식 <typeparamref name="T" />의 값으로 꺼내는 기능을 제공합니다.
    /// </summary>
    /// <typeparam name="T">꺼낼 값의 형식을 나타냅니다. <see cref="Nullable{T}" /> 형식도 지원합니다.</typeparam>
    public static class Unboxing<T>
    {
        /// <summary>
        /// 주어진 개체를 <typeparamref name="T" />로 변환합니다. 변환할 수 없다면 예외가 발생합니다.
        /// </summary>
        /// <param name="value">변환할 개체를 나타냅니다.</param>
        public static T Unbox(object value)
        {
            return unbox(value);
        }

        /// <summary>
        /// 주어진 개체를 <typeparamref name="T" />로 변환을 시도합니다.
        /// </summary>
        /// <param name="value">변환할 개체를 나타냅니다.</param>
        /// <param name="unboxed">변환된 값을 나타냅니다.</param>
        /// <returns>변환에 성공했다면 참, 그렇지 않다면 거짓입니다.</returns>
        public static bool TryUnbox(object value, out T unboxed)
        {
            return tryUnbox(value, out unboxed);
        }

        /// <summary>
        /// 주어진 개체를 <typeparamref name="T" />로 변환하되 변환할 수 없다면 기본값을 리턴합니다. 값 형식은 <see cref="Nullable{T}" />만 지원합니다.
        /// </summary>
        /// <param name="value">변환할 개체를 나타냅니다.</param>
        public static T UnboxAs(object value)
        {
            // For a non-nullable value type T, this call always throws, because GetUnboxAs binds
            // AsValue.
            return unboxAs(value);
        }


        private static UnboxDelegate GetUnbox()
        {
            var type = typeof(T);

            // Nullable 형식이라면 전용 변환 메소드를 연결
            if (type.IsValueType && type.IsGenericType && !type.IsGenericTypeDefinition && type.GetGenericTypeDefinition() == typeof(System.Nullable<>))
            {
                // Example: when T is int?, GetGenericArguments()[0] is int, so Nullable<int>
                // returns int?, which matches UnboxDelegate's return type and lets CreateDelegate
                // bind it.
                var method = typeof(Unboxing<T>)
                    .GetMethod("Nullable", BindingFlags.Static | BindingFlags.NonPublic)
                    .MakeGenericMethod(type.GetGenericArguments()[0]);

                return (UnboxDelegate)Delegate.CreateDelegate(typeof(UnboxDelegate), method);
            }

            return value =>
            {
                // 값이 없음을 나타내는 개체는 (null) 참조로 취급
                if (InfrastructureExtensions.IsValueNull(value))
                    value = null;

                // Unboxing needs the exact boxed type, so a boxed int with T of long throws
                // InvalidCastException. A null cast to a non-nullable value type throws
                // NullReferenceException.
                return (T)value;
            };
        }

        /// <summary>
        /// Picks the helper by the shape of T: string binds AsReference&lt;string&gt;, int? binds
        /// AsNullable&lt;int&gt;, and int binds AsValue&lt;int&gt;, which throws on each call
        /// rather than during initialization.
        /// </summary>
        private static UnboxAsDelegate GetUnboxAs()
        {
            var type = typeof(T);
            string methodName;
            Type argument;

            if (type.IsValueType && type.IsGenericType && !type.IsGenericTypeDefinition && type.GetGenericTypeDefinition() == typeof(System.Nullable<>))
            {
                methodName = "AsNullable";
                argument = type.GetGenericArguments()[0];
            }
            else if (!type.IsValueType)
            {
                methodName = "AsReference";
                argument = type;
            }
            else
            {
                methodName = "AsValue";
                argument = type;
            }

            var method = typeof(Unboxing<T>)
                .GetMethod(methodName, BindingFlags.Static | BindingFlags.NonPublic)
                .MakeGenericMethod(argument);

            return (UnboxAsDelegate)Delegate.CreateDelegate(typeof(UnboxAsDelegate), method);
        }

        private static TryUnboxDelegate GetTryUnbox()
        {
            var type = typeof(T);

            // Nullable 형식이라면 전용 변환 메소드를 연결
            if (type.IsValueType && type.IsGenericType && !type.IsGenericTypeDefinition && type.GetGenericTypeDefinition() == typeof(System.Nullable<>))
            {
                var method = typeof(Unboxing<T>)
                    .GetMethod("TryNullable", BindingFlags.Static | BindingFlags.NonPublic)
                    .MakeGenericMethod(type.GetGenericArguments()[0]);

                return (TryUnboxDelegate)Delegate.CreateDelegate(typeof(TryUnboxDelegate), method);
            }

            // Non-nullable T, whether reference or value, shares a single check based on the is
            // operator.
            return TryValueReference;
        }


        private static TValue? Nullable<TValue>(object value) where TValue : struct
        {
            if (InfrastructureExtensions.IsValueNull(value))
                return null;

            // A boxed int also satisfies is int?, because nullable values box as their underlying
            // type or as null.
            if (value is TValue?)
                return (TValue?)value;

            return (TValue)value;
        }

        private static bool TryValueReference(object value, out T unboxed)
        {
            if (InfrastructureExtensions.IsValueNull(value))
                value = null;

            // Null never passes this test, so TryUnbox(null) returns false with default(T) for any
            // non-nullable T.
            if (value is T)
            {
                unboxed = (T)value;
                return true;
            }

            unboxed = default(T);
            return false;
        }

        private static bool TryNullable<TValue>(object value, out TValue? unboxed) where TValue : struct
        {
            if (InfrastructureExtensions.IsValueNull(value))
                value = null;

            // 값이 없다면 빈 값으로 성공
            if (value == null)
            {
                unboxed = null;
                return true;
            }

            // Unlike TryValueReference, an absent value counts as success here and yields an empty
            // nullable.
            if (value is TValue?)
            {
                unboxed = (TValue?)value;
                return true;
            }

            if (value is TValue)
            {
                unboxed = (TValue)value;
                return true;
            }

            unboxed = null;
            return false;
        }

        private static TValue AsReference<TValue>(object value) where TValue : class
        {
            // The as operator gives null on a type mismatch instead of throwing.
            return value as TValue;
        }

        private static TValue AsValue<TValue>(object value) where TValue : struct
        {
            throw Error.ValueTypeNotSupported(typeof(T));
        }

        private static TValue? AsNullable<TValue>(object value) where TValue : struct
        {
            if (InfrastructureExtensions.IsValueNull(value))
                return null;

            if (value is TValue?)
                return (TValue?)value;

            if (value is TValue)
                return (TValue)value;

            // A mismatched type gives null here, whereas the Nullable helper used by Unbox throws
            // on a failed cast.
            return null;
        }


        /// <summary>
        /// These initializers run once per closed Unboxing&lt;T&gt;. An exception inside a factory
        /// surfaces as TypeInitializationException when the type is first used.
        /// </summary>
        private static readonly UnboxDelegate unbox = GetUnbox();
        private static readonly UnboxAsDelegate unboxAs = GetUnboxAs();
        private static readonly TryUnboxDelegate tryUnbox = GetTryUnbox();

        /// <summary>
        /// A custom delegate is needed because Func cannot declare an out parameter.
        /// </summary>
        private delegate bool TryUnboxDelegate(object value, out T unboxed);
        private delegate T UnboxAsDelegate(object value);
        private delegate T UnboxDelegate(object value);
    }
}
