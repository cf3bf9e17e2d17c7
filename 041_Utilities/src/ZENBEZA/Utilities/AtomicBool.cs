/*
 * Stores a flag as a volatile int, 1 for true and 0 for false, so that Interlocked, which has no
 * bool overloads, can act on it. CompareAndSet and GetAndSet map their bool arguments to that
 * encoding before the atomic call.
 */
using System.Threading;

namespace ZENBEZA.Utilities {
    public sealed class AtomicBool {
        private volatile int value;
        public AtomicBool(bool initialValue) {
            this.value = initialValue ? 1 : 0;
        }

        public AtomicBool() {
        }

        public bool Value {
            get {
                return this.value != 0;
            }
            set {
                this.value = value ? 1 : 0;
            }
        }

        public bool CompareAndSet(bool expect, bool update) {
            int oldValue = expect ? 1 : 0;
            int newValue = update ? 1 : 0;

            // True only when the stored int equalled the expected encoding, which means the swap
            // took place.
            return Interlocked.CompareExchange(ref this.value, newValue, oldValue) == oldValue;
        }

        public bool GetAndSet(bool newValue) {
            return Interlocked.Exchange(ref this.value, newValue ? 1 : 0) != 0;
        }
    }
}
