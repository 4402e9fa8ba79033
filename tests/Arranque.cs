using System;
using System.Configuration;
using System.Reflection;
using System.Runtime.CompilerServices;
using NUnit.Framework;

/// <summary>
/// Inicia stubs/Servicios dentro del proceso antes de cualquier prueba del ensamblado.
/// </summary>
[SetUpFixture]
public class Arranque
{
    [OneTimeSetUp]
    public void IniciarServicios()
    {
        // mono: el primer SoapHttpClientProtocol carga System.Web, que cambia el sistema de configuración por uno
        // que, fuera del dominio principal (NUnit corre en otro), no lee el .config de las pruebas. Se carga aquí
        // y se deja el sistema de configuración que había.
        FieldInfo sistema = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
        ConfigurationManager.GetSection("appSettings");
        object propio = sistema.GetValue(null);
        RuntimeHelpers.RunClassConstructor(Type.GetType("System.Web.HttpRuntime, System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a").TypeHandle);
        sistema.SetValue(null, propio);
        Servicios.Servidor.Iniciar();
    }
}
