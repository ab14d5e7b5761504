/*
 * Base for a disposable Bluetooth service that holds its characteristics keyed by their Guid.
 */
using System;
using System.Collections.Generic;

namespace DalroVex.Bluetooth
{
    public abstract class AbstractBTService : IDisposable
    {

        public Dictionary<Guid, AbstractBTCharacteristic> Characteristics { get; } = new Dictionary<Guid, AbstractBTCharacteristic>();

        public abstract void Dispose();
    }
}
