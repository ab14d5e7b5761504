/*
 * Device stem with a fixed key, name and kind supplied at construction; it reports no RSSI.
 */
using System;
using DalroVex;

namespace Quavatia.Models.Devices.FakeDevice {

  public class FakeStem : IDeviceStem {

    private string _Key;
    private string _Name;
    private string _Kind;

    public FakeStem(string key, string name, string kind, byte[] advertisementInfo = null) {
      this._Key = key;
      this._Name = name;
      this._Kind = kind;
      this.AdvertisementInfo = advertisementInfo;
    }

    public string Key => this._Key;
    public string Name => this._Name;
    public string Kind => this._Kind;
    public Nullable<int> RSSI { get; } = null;
    public byte[] AdvertisementInfo { get; set; }

    /// <summary>
    /// Both Update overloads ignore their argument, so Key, Name and Kind never change after
    /// construction.
    /// </summary>
    public void Update(IDeviceStemUpdate obj) {
    }

    public void Update(IDeviceStem obj) {
    }
  }
}
