using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Bribevia.netCard.CardModule;
using NUnit.Framework;
using SmartCard;

/// <summary>
/// CardModuleService como lo obtienen sus usuarios (Activator.GetObject sobre el canal de la tarjeta),
/// contra la tarjeta en memoria; cada prueba usa su propio lector, es decir una tarjeta nueva.
/// </summary>
[TestFixture]
public class TarjetaTests
{
    private static readonly byte[] Pin = Encoding.ASCII.GetBytes("0000");
    private static readonly byte[] LlaveAdmin = Enumerable.Range(1, 24).Select(i => (byte)i).ToArray();

    private static CardModuleService Abrir(string lector)
    {
        CanalTarjeta.Registrar();
        return (CardModuleService)Activator.GetObject(typeof(CardModuleService), "apdu://" + lector + "/MSCM");
    }

    [Test]
    public void PinYArchivo()
    {
        CardModuleService cm = Abrir("pin-archivo");
        cm.VerifyPin(1, Pin);
        Assert.IsTrue(cm.IsAuthenticated(1));
        cm.CreateDirectory("mscp", new byte[] { 7, 6, 4 });
        cm.CreateFile("mscp\\cardid", new byte[] { 7, 6, 0 }, 4);
        cm.WriteFile("mscp\\cardid", Encoding.ASCII.GetBytes("hola tarjeta"));
        Assert.AreEqual("hola tarjeta", Encoding.ASCII.GetString(cm.ReadFile("mscp\\cardid", 0)));
        Assert.AreEqual("hola", Encoding.ASCII.GetString(cm.ReadFile("mscp\\cardid", 4)));
        CollectionAssert.AreEqual(new[] { "cardid" }, cm.GetFiles("mscp"));
        CollectionAssert.AreEqual(new byte[] { 7, 6, 0, 12, 0, 0, 0 }, cm.GetFileProperties("mscp\\cardid"));
        Assert.AreEqual(65536 - 12, cm.GetMemory());
        Assert.AreEqual(65536 - 12, cm.QueryFreeSpace()[0]);
    }

    [Test]
    public void IntentosBloqueoYCambioDePin()
    {
        CardModuleService cm = Abrir("intentos");
        Assert.IsFalse(cm.UserPersonalized);
        Assert.Throws<UnauthorizedAccessException>(() => cm.VerifyPin(1, new byte[] { 1 }));
        Assert.AreEqual(2, cm.GetTriesRemaining(1));
        cm.VerifyPin(1, Pin);
        Assert.AreEqual(3, cm.GetTriesRemaining(1));
        cm.LogOut(1);
        Assert.IsFalse(cm.IsAuthenticated(1));
        for (int i = 0; i < 3; i++) Assert.Throws<UnauthorizedAccessException>(() => cm.VerifyPin(1, new byte[] { 1 }));
        Assert.AreEqual(0, cm.GetTriesRemaining(1));
        Assert.Throws<UnauthorizedAccessException>(() => cm.VerifyPin(1, Pin), "bloqueado, ni el PIN bueno entra");
        // Desbloqueo con la llave del administrador: PIN nuevo y 5 intentos.
        cm.ChangeReferenceData(1, 1, LlaveAdmin, Encoding.ASCII.GetBytes("1234"), 5);
        Assert.AreEqual(5, cm.GetTriesRemaining(1));
        Assert.IsTrue(cm.UserPersonalized);
        Assert.Throws<UnauthorizedAccessException>(() => cm.ChangeReferenceData(0, 1, Pin, Encoding.ASCII.GetBytes("9999"), 0));
        cm.ChangeAuthenticatorEx(0, 1, Encoding.ASCII.GetBytes("1234"), 1, Encoding.ASCII.GetBytes("9999"), 0);
        cm.AuthenticateEx(0, 1, Encoding.ASCII.GetBytes("9999"));
        Assert.IsTrue(cm.IsAuthenticated(1));
        cm.DeauthenticateEx(1 << 1);
        Assert.IsFalse(cm.IsAuthenticated(1));
    }

    [Test]
    public void RetoYAutenticacionExterna()
    {
        CardModuleService cm = Abrir("reto");
        Assert.Throws<UnauthorizedAccessException>(() => cm.SetCardProperty(0x20, new byte[] { 1 }, 0));
        Assert.Throws<UnauthorizedAccessException>(() => { cm.GetChallenge(); cm.ExternalAuthenticate(new byte[8]); });
        Assert.AreEqual(2, cm.GetTriesRemaining(2));
        cm.ExternalAuthenticate(Responder(cm.GetChallenge(), LlaveAdmin));
        Assert.IsTrue(cm.IsAuthenticated(2));
        Assert.AreEqual(3, cm.GetTriesRemaining(2));
        cm.SetCardProperty(0x20, new byte[] { 1, 2 }, 0);
        CollectionAssert.AreEqual(new byte[] { 1, 2 }, cm.GetCardProperty(0x20, 0));
        Assert.Throws<InvalidOperationException>(() => cm.ExternalAuthenticate(new byte[8]), "un reto sirve una sola vez");
        // Respaldo del estado y vuelta a él; deja la sesión cerrada.
        string respaldo = Path.GetTempFileName();
        cm.SerializeData(respaldo);
        cm.SetCardProperty(0x20, new byte[] { 3 }, 0);
        cm.DeSerializeData(respaldo);
        CollectionAssert.AreEqual(new byte[] { 1, 2 }, cm.GetCardProperty(0x20, 0));
        Assert.IsFalse(cm.IsAuthenticated(2));
        cm.AuthenticateEx(1, 2, Responder(cm.GetChallengeEx(2), LlaveAdmin));
        Assert.IsTrue(cm.IsAuthenticated(2));
    }

    [Test]
    public void PermisosYBorrado()
    {
        CardModuleService cm = Abrir("permisos");
        Assert.Throws<UnauthorizedAccessException>(() => cm.CreateDirectory("d", new byte[] { 7, 6, 4 }), "la raíz solo la escribe un rol autenticado");
        cm.VerifyPin(1, Pin);
        cm.CreateDirectory("d", new byte[] { 7, 6, 4 });
        cm.CreateFile("d/privado", new byte[] { 7, 6, 0 }, 3);
        Assert.Throws<IOException>(() => cm.CreateFile("d\\privado", new byte[] { 7, 6, 0 }, 1));
        Assert.Throws<IOException>(() => cm.DeleteDirectory("d"));
        cm.ResourceAccessPolicyCheck("d\\privado", AccessType.Read);
        cm.LogOut(1);
        Assert.Throws<UnauthorizedAccessException>(() => cm.ReadFile("d\\privado", 0));
        Assert.Throws<UnauthorizedAccessException>(() => cm.ResourceAccessPolicyCheck("d\\privado", AccessType.Read));
        Assert.Throws<UnauthorizedAccessException>(() => cm.LifecycleStateChangePolicyCheck("apdu://permisos/Servicio", "d\\privado", LifecycleStateChange.Load));
        cm.VerifyPin(1, Pin);
        cm.DeleteFile("d\\privado");
        Assert.Throws<FileNotFoundException>(() => cm.ReadFile("d\\privado", 0));
        cm.CreateDirectory("d\\sub", new byte[] { 7, 6, 4 });
        cm.CreateFile("d\\sub\\a", new byte[] { 7, 6, 4 }, 10);
        cm.RecursiveDelete("d");
        CollectionAssert.IsEmpty(cm.GetFiles(""));
        Assert.AreEqual(65536, cm.GetMemory());
    }

    [Test]
    public void ContenedorConLlaveRsa()
    {
        CardModuleService cm = Abrir("contenedor");
        Assert.Throws<UnauthorizedAccessException>(() => cm.CreateCAPIContainer(0, false, 1, 512, null));
        cm.VerifyPin(1, Pin);
        Assert.Throws<ArgumentException>(() => cm.CreateCAPIContainer(0, false, 1, 700, null));
        cm.CreateCAPIContainer(0, false, 1, 512, null);
        RSACryptoServiceProvider importada = new RSACryptoServiceProvider(1024);
        cm.CreateCAPIContainer(1, true, 2, 0, importada.ExportCspBlob(true));
        CollectionAssert.AreEqual(new[] { 13, 15 }, cm.QueryFreeSpace().Skip(1));

        foreach (byte ctr in new byte[] { 0, 1 })
        {
            byte[] info = cm.GetCAPIContainer(ctr);
            byte spec = info[0];
            RSACryptoServiceProvider publica = new RSACryptoServiceProvider();
            publica.ImportCspBlob(info.Skip(3).Take(info[1] | info[2] << 8).ToArray());
            byte[] cifrado = publica.Encrypt(Encoding.ASCII.GetBytes("secreto"), false);
            Assert.AreEqual("secreto", Encoding.ASCII.GetString(cm.PrivateKeyDecrypt(ctr, spec, cifrado)));
        }
        Assert.Throws<ArgumentException>(() => cm.PrivateKeyDecrypt(1, 1, new byte[128]), "el contenedor 1 solo tiene llave de firma");
        cm.SetContainerProperty(1, 7, new byte[] { 9 }, 0);
        CollectionAssert.AreEqual(new byte[] { 9 }, cm.GetContainerProperty(1, 7, 0));
        cm.DeleteCAPIContainer(1);
        Assert.Throws<ArgumentException>(() => cm.GetCAPIContainer(1));
    }

    private static byte[] Responder(byte[] reto, byte[] llave)
    {
        using (TripleDES des = TripleDES.Create())
        {
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.None;
            des.Key = llave;
            return des.CreateEncryptor().TransformFinalBlock(reto, 0, reto.Length);
        }
    }
}
