namespace CertiFirmaNET.Properties
{
    /// <summary>
    /// Clase de recursos fuertemente tipados para buscar imágenes y certificados del programa.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("CertiFirmaNET.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap manuales_icon
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("manuales_icon"))); }
        }

        internal static System.Drawing.Bitmap almacen_icon
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("almacen_icon"))); }
        }

        internal static System.Drawing.Bitmap certificado_01_certitoken
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("certificado_01_certitoken"))); }
        }

        /// <summary>Certificado de la CA intermedia (emisora).</summary>
        internal static byte[] Intermedia
        {
            get { return ((byte[])(ResourceManager.GetObject("Intermedia"))); }
        }

        /// <summary>Certificado de la CA raíz.</summary>
        internal static byte[] Lorvoro1
        {
            get { return ((byte[])(ResourceManager.GetObject("Lorvoro1"))); }
        }
    }
}
