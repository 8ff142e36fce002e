/*
 * Bundles a step's return value, any exception and a CoStatus into one immutable value. It
 * converts to true unless Status is Dead, and two results compare equal when their values,
 * statuses and exception types match, even if the exception instances differ.
 */
using System;
using System.Collections.Generic;

namespace Coroutines {
    public struct CoResult<T> : IEquatable<CoResult<T>> {
        public readonly T ReturnValue;
        public readonly Exception Exception;
        public readonly CoStatus Status;

        /// <summary>
        /// Status defaults to Running, so a result built from a value alone counts as live and
        /// converts to true.
        /// </summary>
        public CoResult (T returnValue, Exception e = null, CoStatus status = CoStatus.Running) {
            ReturnValue = returnValue;
            Exception = e;
            Status = status;
        }

        public static implicit operator bool (CoResult<T> ret) {
            return !(ret.Status == CoStatus.Dead);
        }

        public override string ToString () {
            if (Exception == null)
                return ReturnValue?.ToString() ?? "";
            else
                return Exception.ToString();
        }

        public override bool Equals (object obj) {
            var b = obj as CoResult<T>?;

            if (!b.HasValue)
                return false;

            return Equals(b.Value);
        }

        /// <summary>
        /// Exceptions match by runtime type only: two separate InvalidOperationException instances
        /// compare equal, but a null and a non-null exception never do.
        /// </summary>
        public bool Equals (CoResult<T> b) {
            bool exceptionsMatch = 
                ((Exception != null) && (b.Exception != null) && (b.Exception.GetType() == Exception.GetType())) ||
                ((Exception == null) && (b.Exception == null));
            bool returnValuesMatch =
                EqualityComparer<T>.Default.Equals(ReturnValue, b.ReturnValue);

            return exceptionsMatch && returnValuesMatch && (b.Status == Status);
        }

        /// <summary>
        /// Hashes the exception's type rather than the instance, which keeps equal results on equal
        /// hashes.
        /// </summary>
        public override int GetHashCode () {
            return (ReturnValue?.GetHashCode() ?? 0) ^(Exception?.GetType().GetHashCode() ?? 0) ^ Status.GetHashCode();
        }

        /// <summary>
        /// Depends only on Exception, so a Dead result with no exception still reports success.
        /// </summary>
        public bool Succeeded {
            get {
                return Exception == null;
            }
        }
    }
}
