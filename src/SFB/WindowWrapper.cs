/*
 * Wraps a raw native window handle so it can be passed wherever Windows Forms expects an
 * IWin32Window owner.
 */
using System;
using System.Windows.Forms;
using UnityEngine;

namespace SFB
{
    public class WindowWrapper : IWin32Window
    {
        private IntPtr _hwnd;

        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        public IntPtr Handle => _hwnd;
    }
}
