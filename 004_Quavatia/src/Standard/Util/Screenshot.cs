/*
 * A settable delegate that asynchronously turns a view into a stream; it is null until assigned.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Quavatia.Util {
  public static class Screenshot {

    public static Func<View, Task<Stream>> MakeViewShot { get; set; }
  }
}
