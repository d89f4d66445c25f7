/*
 * Describes values of type V: creating, duplicating, reporting their Type and validating them into
 * an ErrorBag.
 */
using System;
using TorroVan.LowLevel;

namespace TorroVan.ValueDescription
{
    public interface ValueDescription<V>
    {
        V CreateValue();

        V DuplicateValue(V toDuplicate);

        Type GetValueType();

        void ValidateValue(V value, ErrorBag errorBag);
    }
}
