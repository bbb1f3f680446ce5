/*
 * Extends the Windows Forms host for WPF content so that clipboard window messages reach WPF
 * commands. When the hosted child changes, the hook on the previous child window is removed and a
 * new one is installed on the host's first child window. The hook turns copy, cut and paste
 * messages into the matching ApplicationCommands. Dispose removes the current hook.
 */
using System.Windows.Interop;
using System.Windows.Forms.Integration;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows;
using System;

namespace Fdt.ClrExtension.Common.SxSUiControl
{
   public class ElementHostEx : ElementHost
   {
      #region Extern methods

      [DllImport("user32.dll", SetLastError = true)]
      static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

      #endregion


      #region Constants

      const uint GW_CHILD = 5;
      const int WM_CUT = 0x0300;
      const int WM_COPY = 0x0301;
      const int WM_PASTE = 0x0302;

      #endregion


      #region Private fields

      HwndSource _hwndSource;

      #endregion


      #region Constructors
      public ElementHostEx()
      {
         ChildChanged += HandleChildChanged;
      }
      #endregion


      #region Private event handlers

      /// <summary>
      /// Unhooks first so that at most one child window carries HookProc; if the host has no handle
      /// or no child, no hook remains.
      /// </summary>
      void HandleChildChanged(object sender, ChildChangedEventArgs args)
      {
         if(_hwndSource != null)
         {
            _hwndSource.RemoveHook(HookProc);
            _hwndSource = null;
         }

         if(this.Handle == IntPtr.Zero || this.Child == null)
            return;

         var childHwnd = GetWindow(this.Handle, GW_CHILD);
         if(childHwnd != IntPtr.Zero)
         {
            // FromHwnd yields null for a window that is not a WPF HwndSource, and then nothing is
            // hooked.
            _hwndSource = HwndSource.FromHwnd(childHwnd);
            if(_hwndSource != null)
               _hwndSource.AddHook(HookProc);
         }
      }

      #endregion


      #region Private methods

      /// <summary>
      /// Commands are executed with a null target, so WPF routes them to the element with keyboard
      /// focus. Setting handled to true stops further processing of the three clipboard messages;
      /// all other messages pass through.
      /// </summary>
      IntPtr HookProc(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
      {
         if(msg == WM_COPY)
         {
            ApplicationCommands.Copy.Execute(null, null);
            handled = true;
         }
         else if(msg == WM_CUT)
         {
            ApplicationCommands.Cut.Execute(null, null);
            handled = true;
         }
         else if(msg == WM_PASTE)
         {
            ApplicationCommands.Paste.Execute(null, null);
            handled = true;
         }
         else
         {
            handled = false;
         }
         return IntPtr.Zero;
      }

      #endregion


      #region Protected methods

      protected override void Dispose(bool disposing)
      {
         // Clean-up
         if(disposing && _hwndSource != null)
         {
            _hwndSource.RemoveHook(HookProc);
            _hwndSource = null;
         }

         base.Dispose(disposing);
      }
      #endregion

   }
}
