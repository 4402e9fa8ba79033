using System;
using System.Text;
using Bribevia.netCard.CardModule;
using NUnit.Framework;
using SmartCard;

namespace Libs.Tests
{
    /// <summary>
    /// CardModuleService como lo obtienen sus usuarios (Activator.GetObject sobre el canal de la tarjeta),
    /// contra la tarjeta en memoria; cada prueba usa su propio lector, es decir una tarjeta nueva.
    /// </summary>
    [TestFixture]
    public class TarjetaTests
    {
        private static readonly byte[] Pin = Encoding.ASCII.GetBytes("0000");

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
    }
}
