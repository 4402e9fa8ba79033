/*
 * Console demo with one subcommand per client library: it verifies attached CMS signatures,
 * requests and checks time stamps through two different clients, writes a file to a smart card
 * after a PIN check, and checks certificates against downloaded CRLs. Main picks the subcommand
 * from the first argument and hands the rest over as arguments. Each subcommand prints its results
 * and lets any exception climb to Main, which turns it into exit code 1. Service addresses come
 * from the appSettings keys tsaSinAutenticacion and urlCrl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Bribevia.netCard.CardModule;
using co.com.lorvoro.commons;
using co.com.lorvoro.kronos;
using co.com.lorvoro.kronos.authentications;
using co.com.lorvoro.kronos.response;
using co.com.lorvoro.kronos.verify;
using co.com.lorvoro.toVerifyObject.core;
using iTextSharpCert.text.pdf.security;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;
using SmartCard;
using TimeStampingClientServices;

namespace Ejemplos
{
    /// <summary>
    /// Un ejemplo corto por biblioteca sobre los archivos dados, contra stubs/Servicios (debe estar corriendo):
    ///   Ejemplos.exe co &lt;firmado.p7m&gt;...        verifica firmas CMS adjuntas (co)
    ///   Ejemplos.exe kronos &lt;archivo&gt;...        estampa en la TSA abierta y verifica la estampa (kronos)
    ///   Ejemplos.exe tsp &lt;archivo&gt; [otro]       pide una estampa y la verifica contra cada archivo (TimeStampingClientServices)
    ///   Ejemplos.exe tarjeta &lt;pin&gt; &lt;archivo&gt;   verifica el PIN y guarda el archivo en la tarjeta (CardModuleService)
    ///   Ejemplos.exe crl &lt;certificado.cer&gt;...   busca la CRL del emisor de cada certificado (CrlClientCached)
    /// </summary>
    public static class Programa
    {
        /// <summary>
        /// Base directory of the application domain, so the ca files resolve beside the executable
        /// rather than against the current directory.
        /// </summary>
        private static string Carpeta { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        public static int Main(string[] args)
        {
            // A command and at least one argument are needed; exit code 2 marks misuse here and
            // for an unknown command, while 1 marks a failure and 0 success.
            if (args.Length < 2)
            {
                Console.WriteLine("Uso: Ejemplos.exe co|kronos|tsp|tarjeta|crl <archivos...>");
                return 2;
            }
            string[] archivos = args.Skip(1).ToArray();
            try
            {
                switch (args[0])
                {
                    case "co": Co(archivos); break;
                    case "kronos": Kronos(archivos); break;
                    case "tsp": Tsp(archivos); break;
                    // tarjeta takes the PIN and the file by position; given only one of them,
                    // archivos[1] throws and the catch below returns 1.
                    case "tarjeta": Tarjeta(archivos[0], archivos[1]); break;
                    case "crl": Crl(archivos); break;
                    default: Console.WriteLine("Comando desconocido: " + args[0]); return 2;
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + e.Message);
                return 1;
            }
        }

        /// <summary>co: firma CMS adjunta verificada con OCSP contra la CA de demostración.</summary>
        private static void Co(string[] archivos)
        {
            // Both CA certificates are read once and reused for every file; a missing one fails
            // the whole command before any file is checked.
            byte[] intermedia = File.ReadAllBytes(Path.Combine(Carpeta, "ca", "intermedia.cer"));
            byte[] raiz = File.ReadAllBytes(Path.Combine(Carpeta, "ca", "raiz.cer"));
            foreach (string archivo in archivos)
            {
                CMSAttachedVerifier verificador = new CMSAttachedVerifier(File.ReadAllBytes(archivo));
                bool valida = verificador.verify(false, intermedia, raiz);
                Console.WriteLine(Path.GetFileName(archivo) + ": firma " + (valida ? "válida" : "NO válida"));
                foreach (string firmante in verificador.getSignersSubjects()) Console.WriteLine("  firmante: " + firmante);
            }
        }

        /// <summary>kronos: estampa sin autenticación, guarda &lt;archivo&gt;.tsr y lo verifica con TimeStampVerify.</summary>
        private static void Kronos(string[] archivos)
        {
            foreach (string archivo in archivos)
            {
                byte[] contenido = File.ReadAllBytes(archivo);
                // Each file gets its own request to the unauthenticated TSA address, with a
                // SHA-256 digest of the whole content held in memory.
                TSAProperties propiedades = new TSAProperties(ConfigurationManager.AppSettings["tsaSinAutenticacion"], null, contenido, false, "SHA-256", new TSAWithoutAuthentication());
                byte[] tsr = new TimeStampObject(propiedades).stampObject().getResponseTSR().TSRStampResponse;
                // The response is written next to the input as <archivo>.tsr, replacing any
                // earlier one, and is then verified against the same bytes that were stamped.
                File.WriteAllBytes(archivo + ".tsr", tsr);
                ResponseTimeStamp verificacion = new TimeStampVerify(new TSAVerificationParameters(tsr, contenido, false)).verifyStamp();
                Console.WriteLine(Path.GetFileName(archivo) + ": estampa en " + Path.GetFileName(archivo) + ".tsr, " + (verificacion.isExito() ? "verificada" : "NO verificada"));
                if (verificacion.isExito())
                    Console.WriteLine("  fecha: " + verificacion.getResponseTSR().TimeStamp + ", TSA: " + verificacion.getResponseTSR().TsaName);
                // Response messages are listed whether or not the stamp verified, so a failure
                // still shows its codes.
                foreach (MessageResponse m in verificacion.getMessageResponse()) Console.WriteLine("  " + m.getCodigo() + ": " + m.getMensaje());
            }
        }

        /// <summary>TimeStampingClientServices: petición del primer archivo y verificación contra cada archivo.</summary>
        private static void Tsp(string[] archivos)
        {
            // One provider, with SHA-256 and the same TSA setting as kronos, serves both the
            // request and every verification.
            TimeStampProvider proveedor = TimeStampProviderFactory.createInstance(null, ConfigurationManager.AppSettings["tsaSinAutenticacion"], "sha-256", null, null);
            // The ticks of the current local time serve as the nonce, wrapped in a BouncyCastle
            // BigInteger; CERT_REQ asks for the TSA certificate in the response.
            Hashtable cliente = new Hashtable { { TimeStampConstants.CERT_REQ, true }, { TimeStampConstants.NONCE, BigInteger.ValueOf(DateTime.Now.Ticks) } };
            TimeStampingClientServices.TSR tsr = proveedor.sendStampRequest(proveedor.generateStampRequest(archivos[0], cliente), false);
            Console.WriteLine("Estampa de " + Path.GetFileName(archivos[0]) + ": " + tsr.GetStatusDesc() + ", serial " + tsr.GetSerialNumber() + ", " + tsr.GetTime());
            // Only the first file is stamped, but every file, that one included, is checked
            // against the stamp; OK is labelled as a valid stamp and DIFFERENT_FILE_HASH as
            // another document, and any other code is printed bare.
            foreach (string archivo in archivos)
            {
                int codigo = proveedor.verifyFileStamp(archivo, tsr, new Hashtable());
                Console.WriteLine("  " + Path.GetFileName(archivo) + ": código " + codigo + (codigo == TimeStampConstants.OK ? " (estampa válida)" : codigo == TimeStampConstants.DIFFERENT_FILE_HASH ? " (otro documento)" : ""));
            }
        }

        /// <summary>CardModuleService: PIN de usuario y un archivo escrito y leído en la tarjeta.</summary>
        private static void Tarjeta(string pin, string archivo)
        {
            // The channel has to be registered first, because Activator.GetObject resolves the
            // apdu URL through a registered remoting channel to obtain the card proxy.
            CanalTarjeta.Registrar();
            CardModuleService tarjeta = (CardModuleService)Activator.GetObject(typeof(CardModuleService), "apdu://selfdiscover/MSCM");
            Console.WriteLine("Tarjeta " + BitConverter.ToString(tarjeta.SerialNumber) + ", módulo " + tarjeta.Version);
            try
            {
                // PIN of role 1; a wrong PIN arrives as UnauthorizedAccessException and ends the
                // command before anything is written, and Main still returns 0.
                tarjeta.VerifyPin(1, Encoding.ASCII.GetBytes(pin));
            }
            catch (UnauthorizedAccessException)
            {
                Console.WriteLine("PIN incorrecto; intentos restantes: " + tarjeta.GetTriesRemaining(1));
                return;
            }
            Console.WriteLine("PIN correcto; intentos restantes: " + tarjeta.GetTriesRemaining(1));
            byte[] contenido = File.ReadAllBytes(archivo);
            string ruta = "ejemplo\\" + Path.GetFileName(archivo);
            tarjeta.CreateDirectory("ejemplo", new byte[] { 7, 6, 4 });
            tarjeta.CreateFile(ruta, new byte[] { 7, 6, 0 }, 0);
            tarjeta.WriteFile(ruta, contenido);
            // Reading the file back and comparing it byte by byte confirms the write; a mismatch
            // is printed, not thrown.
            bool igual = tarjeta.ReadFile(ruta, 0).SequenceEqual(contenido);
            Console.WriteLine("Archivo " + ruta + " en la tarjeta: " + contenido.Length + " bytes, leído " + (igual ? "igual" : "DISTINTO") + "; memoria libre " + tarjeta.GetMemory() + " bytes");
            tarjeta.LogOut(1);
        }

        /// <summary>CrlClientCached: las CRL de la CA de demostración y la del emisor de cada certificado.</summary>
        private static void Crl(string[] archivos)
        {
            string url = ConfigurationManager.AppSettings["urlCrl"];
            WebClient web = new WebClient();
            // Two CRLs are downloaded up front: the one at urlCrl itself and raiz.crl under it, so
            // a setting ending in /crl also fetches /crl/raiz.crl.
            List<X509Crl> crls = new List<X509Crl> { new X509CrlParser().ReadCrl(web.DownloadData(url)), new X509CrlParser().ReadCrl(web.DownloadData(url + "/raiz.crl")) };
            CrlClientCached cliente = new CrlClientCached(crls);
            Console.WriteLine("CRL en caché: " + cliente.GetEncoded1(null, url).Count);
            foreach (string archivo in archivos)
            {
                X509Certificate cert = new X509CertificateParser().ReadCertificate(File.ReadAllBytes(archivo));
                // A null result is reported as no CRL from the certificate's issuer; otherwise the
                // returned bytes are parsed again to test whether the certificate is revoked.
                byte[] crl = cliente.GetEncoded(cert, url);
                Console.WriteLine(Path.GetFileName(archivo) + " (" + cert.SubjectDN + "): " + (crl == null ? "sin CRL de su emisor"
                    : (new X509CrlParser().ReadCrl(crl).IsRevoked(cert) ? "REVOCADO" : "no revocado") + " según la CRL de " + cert.IssuerDN));
            }
        }
    }
}
