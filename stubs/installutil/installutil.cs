// Stand-in de InstallUtil.exe de .NET Framework. El installutil de mono 6.8 rechaza los parámetros
// /CLAVE=valor (como /TARGETDIR=), no da Context a los instaladores y con /u llama a Install.
// Este, como el de .NET: crea cada Installer con RunInstaller(true) del ensamblado, le da un Context
// con los parámetros /CLAVE=valor y llama a Install y luego a Commit (Rollback si Install falla),
// o a Uninstall con /u.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;

namespace installutil
{
    static class Program
    {
        static int Main(string[] args)
        {
            bool desinstalar = false;
            string ensamblado = null;
            InstallContext contexto = new InstallContext();
            foreach (string arg in args)
            {
                if (arg[0] != '/' && arg[0] != '-')
                {
                    ensamblado = arg;
                    continue;
                }
                string[] parametro = arg.Substring(1).Split(new[] { '=' }, 2);
                if (parametro[0].ToLower() == "u" || parametro[0].ToLower() == "uninstall")
                    desinstalar = true;
                else
                    contexto.Parameters[parametro[0]] = parametro.Length > 1 ? parametro[1] : "true";
            }
            if (ensamblado == null)
            {
                Console.Error.WriteLine("Uso: installutil [/u] [/CLAVE=valor ...] ensamblado");
                return 1;
            }
            Assembly asm = Assembly.LoadFrom(ensamblado);
            contexto.Parameters["assemblypath"] = asm.Location;
            int resultado = 0;
            foreach (Type tipo in asm.GetTypes())
            {
                RunInstallerAttribute atributo = (RunInstallerAttribute)Attribute.GetCustomAttribute(tipo, typeof(RunInstallerAttribute));
                if (!typeof(Installer).IsAssignableFrom(tipo) || atributo == null || !atributo.RunInstaller)
                    continue;
                Installer instalador = (Installer)Activator.CreateInstance(tipo);
                instalador.Context = contexto;
                Hashtable estado = new Hashtable();
                try
                {
                    if (desinstalar)
                        instalador.Uninstall(estado);
                    else
                    {
                        try { instalador.Install(estado); }
                        catch { instalador.Rollback(estado); throw; }
                        instalador.Commit(estado);
                    }
                    Console.WriteLine("{0}: {1} terminada.", tipo.FullName, desinstalar ? "desinstalación" : "instalación");
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("{0}: {1}", tipo.FullName, ex.Message);
                    resultado = 1;
                }
            }
            return resultado;
        }
    }
}
