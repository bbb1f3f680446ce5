/*
 * A COM-visible Windows Forms control that shows a DTM user interface living in this process.
 * LoadUiControl takes an ObjectReference as serialized XML, fetches the object from the
 * SxSUiRpcManager object table and wraps it. A Windows Forms control is used as it is, and a WPF
 * element is placed in an ElementHostEx. The wrapper replaces the current content, and this
 * control takes its size.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Runtime.InteropServices;

using Fdt;
using Fdt.ClrExtension.Common.Common;
using Fdt.Interfaces;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Fdt.ClrExtension.Common.SxSUiControl
{
   [ProgId("Clr4SxSUiSurrogate.SxsActiveX2")]
   [ComVisible(true)]
   [Guid("265DB511-8012-4647-BBD2-9A1EAAA4D4CE")]
   public class SxSActiveX : UserControl, ISxSActiveXHost
   {
      private System.ComponentModel.IContainer components;

       #region Constructors

      public SxSActiveX()
      {
         InitializeComponent();
      }

       #endregion


       #region ISxSActiveXHost

      /// <summary>
      /// Throws FdtInvalidStateException when the lookup yields null, and
      /// FdtInvalidDataObjectException when the object is neither a Windows Forms Control nor a WPF
      /// UIElement.
      /// </summary>
      public void LoadUiControl(String objectReferenceXml)
      {
         var uiControl = GetControl(objectReferenceXml);
         if (uiControl == null)
            throw new FdtInvalidStateException("The DTM UI control has not been created in current context.");

         var container = CreateWinFormsContainer(uiControl);
         if (container == null)
            throw new FdtInvalidDataObjectException("The DTM UI control should either be an WinForm or WPF control.");
         // The size is read before the container is added and docked, so the container's own size
         // becomes the ClientSize.
         var size = container.Size;
         Controls.Clear();
         Controls.Add(container);
         ClientSize = size;
      }

      #endregion

      /// <summary>
      /// Left empty so that no background is painted; the docked child covers the area.
      /// </summary>
      protected override void OnPaintBackground(PaintEventArgs e)
      {
      }

      private Control CreateWinFormsContainer(Object dtmUiControl)
      {            
         var winFormsControl = dtmUiControl as Control;
         if (winFormsControl != null)
         {
            winFormsControl.Dock = DockStyle.Fill;

            return winFormsControl;
         }

         return CreateWpfContainer(dtmUiControl);
      }

      /// <summary>
      /// Names WPF types, so it is a method of its own: the Windows Forms path loads where WPF is
      /// missing.
      /// </summary>
      private Control CreateWpfContainer(Object dtmUiControl)
      {
         var wpfControl = dtmUiControl as UIElement;
         if (wpfControl != null)
         {
            // Ask the wpf elements for its intrinsic width and height
            wpfControl.Measure(new System.Windows.Size(Double.PositiveInfinity, Double.PositiveInfinity));
            var desiredSize = wpfControl.DesiredSize;

            var host = new ElementHostEx() { Child = wpfControl, Dock = DockStyle.Fill };
            // The casts truncate, so a desired size of 320.7 by 200.2 gives a host of 320 by 200.
            host.ClientSize = new System.Drawing.Size((int)desiredSize.Width, (int)desiredSize.Height);

            Controls.Add(host);

            return host;
         }

         return null;
      }


      /// <summary>
      /// The XML must be the DataContract form of an ObjectReference, as produced by
      /// DataContractHelper.Serialize in the surrogate manager.
      /// </summary>
      private Object GetControl(String objectReferenceXml)
      {
          var objReference = DataContractHelper.Deserialize<ObjectReference>(objectReferenceXml);         
          var uiRpcManager = SxSUiRpcManager.GetInstance();
          Object dtmUiControl = uiRpcManager.ObjectTable.GetObject<Object>(objReference);
          return dtmUiControl;
      }


      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      private void InitializeComponent()
      {
         SuspendLayout();
         // 
         // SxSActiveX
         // 
         AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         AutoScaleMode = AutoScaleMode.Font;
         Name = "SxSActiveX";
         ResumeLayout(false);
      }

   }
}
