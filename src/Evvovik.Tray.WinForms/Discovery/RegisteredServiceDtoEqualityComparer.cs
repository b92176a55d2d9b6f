/*
 * Treats two RegisteredServiceDto values as equal when both Name and Fingerprint match ordinally,
 * so they can act as keys in hash sets or dictionaries; two nulls are equal, and null never equals
 * a non-null value.
 */
using System;
using System.Collections.Generic;
using Evvovik.Registration;

namespace Evvovik.Tray.WinForms.Discovery {
    public class RegisteredServiceDtoEqualityComparer : IEqualityComparer<RegisteredServiceDto> {
        public bool Equals(RegisteredServiceDto x, RegisteredServiceDto y) {
            if (x is null) {
                return y is null;
            }

            if (y is null) {
                return false;
            }
            
            return StringComparer.Ordinal.Equals(x.Name, y.Name) && StringComparer.Ordinal.Equals(x.Fingerprint, y.Fingerprint);
        }

        public int GetHashCode(RegisteredServiceDto obj) {
            if (obj is null) {
                return 0;
            }
            
            unchecked {
                // Combines the two hashes by multiply and xor; unchecked lets the multiplication
                // wrap instead of throwing, and null fields hash to 0.
                return ((obj.Name?.GetHashCode() ?? 0) * 397) ^ (obj.Fingerprint?.GetHashCode() ?? 0);
            }
        }
    }
}
