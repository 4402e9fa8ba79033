namespace CertiFirmaNET
{
    [System.ComponentModel.RunInstaller(true)]
    public class Installer1 : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Installer1()
        {
            InitializeComponent();
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            bool Status = true;
            try
            {
                Microsoft.Win32.RegistryKey Keys = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("Microsoft").OpenSubKey("Windows").OpenSubKey("CurrentVersion").OpenSubKey("Uninstall");
                if (Keys != null)
                {
                    foreach (string SubKey in Keys.GetSubKeyNames())
                    {
                        Microsoft.Win32.RegistryKey KeyProduct = Keys.OpenSubKey(SubKey);

                        var l_DisplayName = KeyProduct.GetValue("DisplayName");
                        var l_Default = KeyProduct.GetValue("Default");
                        var l_DisplayVersion = KeyProduct.GetValue("DisplayVersion");
                        var l_Publisher = KeyProduct.GetValue("Publisher");
                        var l_UninstallString = KeyProduct.GetValue("UninstallString");
                        string a_DisplayName = l_DisplayName != null ? l_DisplayName.ToString() : string.Empty;
                        string a_DisplayVersion = l_DisplayVersion != null ? l_DisplayVersion.ToString() : string.Empty;
                        string a_Publisher = l_Publisher != null ? l_Publisher.ToString() : string.Empty;
                        string a_UninstallString = l_UninstallString != null ? l_UninstallString.ToString() : string.Empty;
                        if (!string.IsNullOrEmpty(a_DisplayName) && !string.IsNullOrEmpty(a_UninstallString))
                        {
                            //Para la version 1.8 en adelante
                            if (SubKey.Equals("CertiTool1.0.0.0", System.StringComparison.OrdinalIgnoreCase) || SubKey.Equals("CertiTool2.0.0.0", System.StringComparison.OrdinalIgnoreCase) || SubKey.Equals("CertiTool2.2.0.0", System.StringComparison.OrdinalIgnoreCase) || SubKey.Equals("CertiTool3.0.0.0", System.StringComparison.OrdinalIgnoreCase))
                            {
                                Status = false;
                            }
                            //Para la version 1.7 y anteriores
                            if (SubKey.Equals("Certifirma_is1", System.StringComparison.OrdinalIgnoreCase))
                            {
                                Status = false;
                            }
                        }
                    }
                }
            }
            catch
            {
                
            }

            if(Status)
                base.Install(stateSaver);
            else
            {
                base.Install(stateSaver);
                throw new System.Configuration.Install.InstallException("Error en la instalación, se realizara la desinstalación de versiones anteriores, cuando termine intente de nuevo la instalación.");
            }
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        public override void Commit(System.Collections.IDictionary savedState)
        {
            string b_Message = "";
            foreach (string l_File in System.IO.Directory.GetFiles(Context.Parameters["TARGETDIR"] + "Certificados/"))
            {
                try
                {
                    System.Security.Cryptography.X509Certificates.X509Store store_SPC = new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.TrustedPublisher, System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine);
                    store_SPC.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
                    System.Security.Cryptography.X509Certificates.X509Certificate2 is_cert_SPC = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromCertFile(l_File));
                    store_SPC.Add(is_cert_SPC);
                    store_SPC.Close();

                    System.Security.Cryptography.X509Certificates.X509Store store_SRC = new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.Root, System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine);
                    store_SRC.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
                    System.Security.Cryptography.X509Certificates.X509Certificate2 is_cert_SRC = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromCertFile(l_File));
                    store_SRC.Add(is_cert_SRC);
                    store_SRC.Close();

                    System.Security.Cryptography.X509Certificates.X509Store store_SPC_CN = new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.CertificateAuthority, System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine);
                    store_SPC_CN.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
                    System.Security.Cryptography.X509Certificates.X509Certificate2 is_cert_SPC_CN = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromCertFile(l_File));
                    store_SPC_CN.Add(is_cert_SPC_CN);
                    store_SPC_CN.Close();

                    System.Security.Cryptography.X509Certificates.X509Store store_SPC_OU = new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.TrustedPeople, System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine);
                    store_SPC_OU.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
                    System.Security.Cryptography.X509Certificates.X509Certificate2 is_cert_SPC_OU = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromCertFile(l_File));
                    store_SPC_OU.Add(is_cert_SPC_OU);
                    store_SPC_OU.Close();

                    System.Security.Cryptography.X509Certificates.X509Store is_software_certificates_SPC_User = new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.TrustedPublisher, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
                    is_software_certificates_SPC_User.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
                    System.Security.Cryptography.X509Certificates.X509Certificate2 is_cert_SPC_User = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromCertFile(l_File));
                    is_software_certificates_SPC_User.Add(is_cert_SPC_User);
                    is_software_certificates_SPC_User.Close();

                    System.Security.Cryptography.X509Certificates.X509Store is_software_certificates_SRC_User = new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.Root, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
                    is_software_certificates_SRC_User.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
                    System.Security.Cryptography.X509Certificates.X509Certificate2 is_cert_SRC_User = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromCertFile(l_File));
                    is_software_certificates_SRC_User.Add(is_cert_SRC_User);
                    is_software_certificates_SRC_User.Close();

                    System.Security.Cryptography.X509Certificates.X509Store is_software_certificates_SPC_CN_User = new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.CertificateAuthority, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
                    is_software_certificates_SPC_CN_User.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
                    System.Security.Cryptography.X509Certificates.X509Certificate2 is_cert_SPC_CN_User = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromCertFile(l_File));
                    is_software_certificates_SPC_CN_User.Add(is_cert_SPC_CN_User);
                    is_software_certificates_SPC_CN_User.Close();

                    System.Security.Cryptography.X509Certificates.X509Store is_software_certificates_SPC_OU_User = new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.TrustedPeople, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
                    is_software_certificates_SPC_OU_User.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
                    System.Security.Cryptography.X509Certificates.X509Certificate2 is_cert_SPC_OU_User = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromCertFile(l_File));
                    is_software_certificates_SPC_OU_User.Add(is_cert_SPC_OU_User);
                    is_software_certificates_SPC_OU_User.Close();
                }
                catch (System.Exception ex)
                {
                    b_Message = ex.ToString();
                }
            }
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        public override void Rollback(System.Collections.IDictionary savedState)
        {
            base.Rollback(savedState);
            try
            {
                Microsoft.Win32.RegistryKey Keys = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("Microsoft").OpenSubKey("Windows").OpenSubKey("CurrentVersion").OpenSubKey("Uninstall");
                if (Keys != null)
                {
                    foreach (string SubKey in Keys.GetSubKeyNames())
                    {
                        Microsoft.Win32.RegistryKey KeyProduct = Keys.OpenSubKey(SubKey);

                        var l_DisplayName = KeyProduct.GetValue("DisplayName");
                        var l_Default = KeyProduct.GetValue("Default");
                        var l_DisplayVersion = KeyProduct.GetValue("DisplayVersion");
                        var l_Publisher = KeyProduct.GetValue("Publisher");
                        var l_UninstallString = KeyProduct.GetValue("UninstallString");
                        string a_DisplayName = l_DisplayName != null ? l_DisplayName.ToString() : string.Empty;
                        string a_DisplayVersion = l_DisplayVersion != null ? l_DisplayVersion.ToString() : string.Empty;
                        string a_Publisher = l_Publisher != null ? l_Publisher.ToString() : string.Empty;
                        string a_UninstallString = l_UninstallString != null ? l_UninstallString.ToString() : string.Empty;
                        if (!string.IsNullOrEmpty(a_DisplayName) && !string.IsNullOrEmpty(a_UninstallString))
                        {
                            //Para la version 1.8 en adelante
                            if (SubKey.Equals("CertiTool1.0.0.0", System.StringComparison.OrdinalIgnoreCase) || SubKey.Equals("CertiTool2.0.0.0", System.StringComparison.OrdinalIgnoreCase) || SubKey.Equals("CertiTool2.2.0.0", System.StringComparison.OrdinalIgnoreCase) || SubKey.Equals("CertiTool3.0.0.0", System.StringComparison.OrdinalIgnoreCase))
                            {
                                string[] Args = a_UninstallString.Split(' ');
                                
                                //Workaround para arreglar la obtencion de la ruta del uninstall: la ruta va hasta la parte que termina en .exe
                                System.Diagnostics.ProcessStartInfo _ProcessStartInfo;
                                int l_Exe = System.Array.FindIndex(Args, a => a.TrimEnd('"').EndsWith(".exe", System.StringComparison.OrdinalIgnoreCase)) + 1;
                                _ProcessStartInfo = new System.Diagnostics.ProcessStartInfo(string.Join(" ", Args, 0, l_Exe), string.Join(" ", Args, l_Exe, Args.Length - l_Exe));
                                    
                                _ProcessStartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                                System.Diagnostics.Process _Process = System.Diagnostics.Process.Start(_ProcessStartInfo);
                                _Process.WaitForExit(5000);
                            }
                            //Para la version 1.7 y anteriores
                            if (SubKey.Equals("Certifirma_is1", System.StringComparison.OrdinalIgnoreCase))
                            {
                                l_UninstallString = KeyProduct.GetValue("QuietUninstallString");
                                a_UninstallString = l_UninstallString != null ? l_UninstallString.ToString() : string.Empty;
                                string[] Args = a_UninstallString.Split(' ');

                                //Workaround para arreglar la obtencion de la ruta del uninstall: la ruta va hasta la parte que termina en .exe
                                System.Diagnostics.ProcessStartInfo _ProcessStartInfo;
                                int l_Exe = System.Array.FindIndex(Args, a => a.TrimEnd('"').EndsWith(".exe", System.StringComparison.OrdinalIgnoreCase)) + 1;
                                _ProcessStartInfo = new System.Diagnostics.ProcessStartInfo(string.Join(" ", Args, 0, l_Exe), string.Join(" ", Args, l_Exe, Args.Length - l_Exe));


                                _ProcessStartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                                System.Diagnostics.Process _Process = System.Diagnostics.Process.Start(_ProcessStartInfo);
                                _Process.WaitForExit(5000);
                            }
                        }
                    }
                }
            }
            catch(System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(string.Format("Se ha generado el siguiente error: {0}",ex.Message));
                System.Windows.Forms.MessageBox.Show("Ha Ocurrido un error al momento de realizar la instalación.");
            }
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            base.Uninstall(savedState);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        #endregion

    }
}
