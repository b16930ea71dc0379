/*
 * Abstract base for component licenses; it stores the licensed Type, and its Dispose does nothing.
 */
using System;

namespace Veldevik.Common.License {
    public abstract class ComponentLicense : System.ComponentModel.License {
        Type type;

        public ComponentLicense(Type type) {
            this.type = type;
        }

        public Type Type {
            get { return type; }
        }

        public override void Dispose() {
        }
    }
}
