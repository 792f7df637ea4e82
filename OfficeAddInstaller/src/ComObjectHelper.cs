/*
 * Creates COM objects from a ProgID and releases them, turning any creation failure into a plain
 * Exception that carries only the inner message.
 */
using System;
using System.Runtime.InteropServices;

namespace OfficeAddInstaller
{
    public class ComObjectHelper
    {
        public static object CreateComObject(string progId)
        {
            try
            {
                var type = Type.GetTypeFromProgID(progId);
                if (type != null)
                {
                    return Activator.CreateInstance(type);
                }
                // A ProgID that is not registered gives a null type, so callers get null rather
                // than an exception.
                return null;
            }
            catch (Exception ex)
            {
                throw new Exception($"Failed to create COM object: {ex.Message}");
            }
        }

        public static void ReleaseComObject(object comObject)
        {
            try
            {
                if (comObject != null)
                {
                    Marshal.ReleaseComObject(comObject);
                }
            }
            finally
            {
                // Runs in finally, so the wait for pending finalizers happens even when the
                // release throws.
                GC.WaitForPendingFinalizers();
            }
        }
    }
}
