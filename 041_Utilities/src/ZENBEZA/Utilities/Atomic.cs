/*
 * Holds a reference that threads can read and replace without locks. Plain reads and writes go
 * through a volatile field, and the compare and swap methods use Interlocked so that each one runs
 * as a single atomic step.
 */
using System.Threading;

namespace ZENBEZA.Utilities {
    public sealed class Atomic<TValue> where TValue : class {
        private volatile TValue value;
        public Atomic(TValue initialValue) {
            this.value = initialValue;
        }

        public Atomic() {
        }

        public TValue Value {
            get {
                return this.value;
            }
            set {
                this.value = value;
            }
        }

        public bool CompareAndSet(TValue expect, TValue update) {
            return Interlocked.CompareExchange(ref this.value, update, expect) == expect;
        }

        /// <summary>
        /// Succeeds both when this call made the swap and when update was already stored, so every
        /// caller aiming at the same target gets true. The match is by reference.
        /// </summary>
        public bool SetWhen(TValue expect, TValue update) {
            TValue oldValue = Interlocked.CompareExchange(ref this.value, update, expect);
            return oldValue == expect || oldValue == update;
        }

        public TValue GetAndSet(TValue newValue) {
            return Interlocked.Exchange(ref this.value, newValue);
        }
    }
}
