/*
 * Declares touch action kinds: up, down, hover enter, hover exit and cancelled.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Quavatia.Behaviors
{
    public enum TouchAction { Up, Down, HoverEnter, HoverExit, Cancelled }
}
