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
        Servicios.Servidor.Iniciar();
    }
}
