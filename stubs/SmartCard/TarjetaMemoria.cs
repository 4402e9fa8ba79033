// Stand-in: la tarjeta .NET con su servicio de módulo de tarjeta (MSCM), en memoria. Atiende por
// CanalTarjeta cada llamada de ICardModuleInterface.
// Roles: 1 usuario (PIN inicial "0000"), 2 administrador (llave 3DES de 24 bytes, inicial 01..18);
// cada rol tiene sus intentos (3), que bajan con cada PIN o respuesta errada y vuelven al máximo
// con uno bueno; en cero el rol queda bloqueado. Respuesta a un reto = 3DES-ECB(llave del rol, reto).
// ACL de archivos y directorios: 3 bytes {administrador, usuario, todos}, cada uno con los bits de AccessType.
// Contenedores CAPI 0..14, con una llave RSA por keySpec (1 intercambio, 2 firma).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using Bribevia.netCard.CardModuleInterface;

namespace SmartCard
{
    public class TarjetaMemoria : ICardModuleInterface
    {
        public const byte RolUsuario = 1, RolAdmin = 2;
        public const int Capacidad = 65536, MaxContenedores = 15;

        [Serializable]
        private class Rol
        {
            public byte[] Secreto;
            public int Maximo = 3, Restantes = 3;
            public bool Personalizado;
        }

        [Serializable]
        private class Nodo
        {
            public byte[] Acls;
            public byte[] Datos; // null en un directorio
            public Dictionary<string, Nodo> Hijos = new Dictionary<string, Nodo>(StringComparer.OrdinalIgnoreCase);
        }

        [Serializable]
        private class Contenedor
        {
            public SortedDictionary<byte, byte[]> Llaves = new SortedDictionary<byte, byte[]>(); // keySpec -> blob CSP privado
            public Dictionary<byte, byte[]> Propiedades = new Dictionary<byte, byte[]>();
        }

        [Serializable]
        private class Estado
        {
            public Dictionary<byte, Rol> Roles = new Dictionary<byte, Rol>();
            public Nodo Raiz = new Nodo { Acls = new byte[] { 7, 6, 4 } };
            public Dictionary<byte, Contenedor> Contenedores = new Dictionary<byte, Contenedor>();
            public Dictionary<byte, byte[]> Propiedades = new Dictionary<byte, byte[]>();
        }

        private Estado estado = new Estado();
        private readonly HashSet<byte> autenticados = new HashSet<byte>();
        private readonly Dictionary<byte, byte[]> retos = new Dictionary<byte, byte[]>();
        private readonly byte[] serial = new byte[12];
        private uint versionHost;

        public TarjetaMemoria()
        {
            estado.Roles[RolUsuario] = new Rol { Secreto = new byte[] { 0x30, 0x30, 0x30, 0x30 } };
            estado.Roles[RolAdmin] = new Rol { Secreto = Enumerable.Range(1, 24).Select(i => (byte)i).ToArray() };
            // The serial is random and new for each instance, while a real card reports the same
            // serial every time it is read.
            RandomNumberGenerator.Create().GetBytes(serial);
        }

        public bool AdminPersonalized { get { return Buscar(RolAdmin).Personalizado; } }
        /// <summary>
        /// This version is fixed here, whereas a card reports the version of the module it actually
        /// runs.
        /// </summary>
        public string Version { get { return "1.0.0.0"; } }
        public bool UserPersonalized { get { return Buscar(RolUsuario).Personalizado; } }
        public byte[] SerialNumber { get { return serial; } }

        // ---- Roles y PIN ----

        private Rol Buscar(byte role)
        {
            Rol r;
            if (!estado.Roles.TryGetValue(role, out r)) throw new ArgumentException("Rol inexistente: " + role);
            return r;
        }

        /// <summary>Compara el secreto del rol; un error gasta un intento, un acierto los repone.</summary>
        private void Comprobar(byte role, byte[] secreto)
        {
            Rol r = Buscar(role);
            if (r.Restantes <= 0) throw new UnauthorizedAccessException("Rol bloqueado: " + role);
            if (secreto == null || !secreto.SequenceEqual(r.Secreto))
            {
                r.Restantes--;
                autenticados.Remove(role);
                throw new UnauthorizedAccessException("Autenticación fallida; intentos restantes: " + r.Restantes);
            }
            r.Restantes = r.Maximo;
        }

        public void VerifyPin(byte role, byte[] pin)
        {
            Comprobar(role, pin);
            autenticados.Add(role);
        }

        public bool IsAuthenticated(byte role) { return autenticados.Contains(role); }

        public void LogOut(byte role) { autenticados.Remove(role); }

        public int GetTriesRemaining(byte role) { return Buscar(role).Restantes; }

        /// <summary>mode 0: cambio con el PIN actual del rol; mode 1: desbloqueo con la llave del administrador.</summary>
        public void ChangeReferenceData(byte mode, byte role, byte[] oldPin, byte[] newPin, int maxTries)
        {
            ChangeAuthenticatorEx(mode, mode == 1 ? RolAdmin : role, oldPin, role, newPin, maxTries);
        }

        /// <summary>oldRole se autentica con oldPin y newRole recibe newPin; en mode 0 ambos roles son el mismo.</summary>
        public void ChangeAuthenticatorEx(byte mode, byte oldRole, byte[] oldPin, byte newRole, byte[] newPin, int maxTries)
        {
            if (mode > 1 || (mode == 0 && oldRole != newRole)) throw new ArgumentException("Modo no soportado: " + mode);
            if (newPin == null || newPin.Length == 0 || (newRole == RolAdmin && newPin.Length != 24))
                throw new ArgumentException("Secreto nuevo inválido");
            Comprobar(oldRole, oldPin);
            Rol r = Buscar(newRole);
            r.Secreto = newPin;
            if (maxTries > 0) r.Maximo = maxTries;
            r.Restantes = r.Maximo;
            r.Personalizado = true;
        }

        public byte[] GetChallenge() { return GetChallengeEx(RolAdmin); }

        public void ExternalAuthenticate(byte[] response) { AuthenticateEx(1, RolAdmin, response); }

        public byte[] GetChallengeEx(byte role)
        {
            Buscar(role);
            byte[] reto = new byte[8];
            RandomNumberGenerator.Create().GetBytes(reto);
            retos[role] = reto;
            return reto;
        }

        /// <summary>mode 0: PIN; mode 1: respuesta al último reto del rol. Devuelve datos de sesión (ninguno).</summary>
        public byte[] AuthenticateEx(byte mode, byte role, byte[] pin)
        {
            if (mode == 0)
            {
                VerifyPin(role, pin);
                return new byte[0];
            }
            if (mode != 1) throw new ArgumentException("Modo no soportado: " + mode);
            byte[] reto;
            if (!retos.TryGetValue(role, out reto)) throw new InvalidOperationException("No se ha pedido un reto");
            retos.Remove(role);
            using (TripleDES des = TripleDES.Create())
            {
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.None;
                des.Key = Buscar(role).Secreto;
                byte[] esperado = des.CreateEncryptor().TransformFinalBlock(reto, 0, reto.Length);
                // Una respuesta errada gasta un intento igual que un PIN errado.
                if (pin == null || !pin.SequenceEqual(esperado)) Comprobar(role, null);
                Comprobar(role, Buscar(role).Secreto);
            }
            autenticados.Add(role);
            return new byte[0];
        }

        /// <summary>roles: un bit por rol (1 &lt;&lt; rol).</summary>
        public void DeauthenticateEx(byte roles)
        {
            for (int r = 0; r < 8; r++)
                if ((roles & (1 << r)) != 0) autenticados.Remove((byte)r);
        }

        // ---- Archivos y directorios ----

        private static string[] Partes(string path)
        {
            return (path ?? "").Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private Nodo Nodo_(string path)
        {
            Nodo n = estado.Raiz;
            foreach (string p in Partes(path))
                if (n.Datos != null || !n.Hijos.TryGetValue(p, out n)) throw new FileNotFoundException("No existe en la tarjeta: " + path);
            return n;
        }

        private void Exigir(Nodo n, AccessType acceso, string path)
        {
            bool ok = (n.Acls[2] & (int)acceso) != 0
                      || (autenticados.Contains(RolUsuario) && (n.Acls[1] & (int)acceso) != 0)
                      || (autenticados.Contains(RolAdmin) && (n.Acls[0] & (int)acceso) != 0);
            if (!ok) throw new UnauthorizedAccessException("Acceso " + acceso + " negado a " + path);
        }

        private void Crear(string path, byte[] acls, byte[] datos)
        {
            string[] partes = Partes(path);
            if (partes.Length == 0 || acls == null || acls.Length != 3) throw new ArgumentException("Ruta o ACL inválida");
            Nodo padre = Nodo_(string.Join("\\", partes, 0, partes.Length - 1));
            if (padre.Datos != null) throw new IOException("No es un directorio");
            Exigir(padre, AccessType.Write, path);
            if (padre.Hijos.ContainsKey(partes[partes.Length - 1])) throw new IOException("Ya existe: " + path);
            Reservar(datos == null ? 0 : datos.Length);
            padre.Hijos[partes[partes.Length - 1]] = new Nodo { Acls = (byte[])acls.Clone(), Datos = datos };
        }

        public void CreateDirectory(string path, byte[] acls) { Crear(path, acls, null); }

        public void CreateFile(string path, byte[] acls, int initialSize) { Crear(path, acls, new byte[initialSize]); }

        private Nodo Archivo(string path, AccessType acceso)
        {
            Nodo n = Nodo_(path);
            if (n.Datos == null) throw new IOException("Es un directorio: " + path);
            Exigir(n, acceso, path);
            return n;
        }

        public void WriteFile(string path, byte[] data)
        {
            Nodo n = Archivo(path, AccessType.Write);
            Reservar(data.Length - n.Datos.Length);
            n.Datos = data;
        }

        public byte[] ReadFile(string path, int maxBytesToRead)
        {
            byte[] d = Archivo(path, AccessType.Read).Datos;
            return maxBytesToRead <= 0 || maxBytesToRead >= d.Length ? d : d.Take(maxBytesToRead).ToArray();
        }

        private void Borrar(string path, bool esDirectorio, bool recursivo)
        {
            string[] partes = Partes(path);
            if (partes.Length == 0) throw new UnauthorizedAccessException("La raíz no se borra");
            Nodo n = Nodo_(path);
            if ((n.Datos == null) != esDirectorio) throw new IOException((esDirectorio ? "No es un directorio: " : "Es un directorio: ") + path);
            Exigir(n, AccessType.Write, path);
            if (esDirectorio && !recursivo && n.Hijos.Count > 0) throw new IOException("Directorio no vacío: " + path);
            Nodo_(string.Join("\\", partes, 0, partes.Length - 1)).Hijos.Remove(partes[partes.Length - 1]);
        }

        public void DeleteFile(string path) { Borrar(path, false, false); }

        public void DeleteDirectory(string path) { Borrar(path, true, false); }

        public void RecursiveDelete(string path) { Borrar(path, true, true); }

        public string[] GetFiles(string path)
        {
            Nodo n = Nodo_(path);
            if (n.Datos != null) throw new IOException("No es un directorio: " + path);
            Exigir(n, AccessType.Read, path);
            return n.Hijos.Keys.OrderBy(k => k, StringComparer.Ordinal).ToArray();
        }

        /// <summary>Las 3 ACL seguidas del tamaño en 4 bytes little-endian (0 en un directorio).</summary>
        public byte[] GetFileProperties(string path)
        {
            Nodo n = Nodo_(path);
            return n.Acls.Concat(BitConverter.GetBytes(n.Datos == null ? 0 : n.Datos.Length)).ToArray();
        }

        // ---- Contenedores CAPI ----

        private void ExigirUsuario()
        {
            if (!autenticados.Contains(RolUsuario)) throw new UnauthorizedAccessException("Se requiere el PIN de usuario");
        }

        private Contenedor Contenedor_(byte ctrIndex)
        {
            Contenedor c;
            if (!estado.Contenedores.TryGetValue(ctrIndex, out c)) throw new ArgumentException("Contenedor inexistente: " + ctrIndex);
            return c;
        }

        public void CreateCAPIContainer(byte ctrIndex, bool keyImport, byte keySpec, int keySize, byte[] keyValue)
        {
            ExigirUsuario();
            if (ctrIndex >= MaxContenedores || keySpec < 1 || keySpec > 2) throw new ArgumentException("Contenedor o keySpec inválido");
            int[] t = QueryKeySizes();
            if (!keyImport && (keySize < t[0] || keySize > t[2] || keySize % t[3] != 0)) throw new ArgumentException("Tamaño de llave no soportado: " + keySize);
            byte[] blob;
            using (RSACryptoServiceProvider rsa = keyImport ? new RSACryptoServiceProvider() : new RSACryptoServiceProvider(keySize))
            {
                if (keyImport) rsa.ImportCspBlob(keyValue);
                if (rsa.PublicOnly) throw new ArgumentException("El blob no trae llave privada");
                blob = rsa.ExportCspBlob(true);
            }
            Contenedor c;
            if (!estado.Contenedores.TryGetValue(ctrIndex, out c)) c = new Contenedor();
            Reservar(blob.Length);
            c.Llaves[keySpec] = blob;
            estado.Contenedores[ctrIndex] = c;
        }

        public void DeleteCAPIContainer(byte ctrIndex)
        {
            ExigirUsuario();
            Contenedor_(ctrIndex);
            estado.Contenedores.Remove(ctrIndex);
        }

        /// <summary>Por cada llave: keySpec, largo en 2 bytes little-endian y el blob CSP público.</summary>
        public byte[] GetCAPIContainer(byte ctrIndex)
        {
            MemoryStream ms = new MemoryStream();
            foreach (KeyValuePair<byte, byte[]> k in Contenedor_(ctrIndex).Llaves)
            {
                byte[] pub;
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportCspBlob(k.Value);
                    pub = rsa.ExportCspBlob(false);
                }
                ms.WriteByte(k.Key);
                ms.WriteByte((byte)pub.Length);
                ms.WriteByte((byte)(pub.Length >> 8));
                ms.Write(pub, 0, pub.Length);
            }
            return ms.ToArray();
        }

        /// <summary>Descifra (PKCS#1 v1.5) con la llave keyType del contenedor.</summary>
        public byte[] PrivateKeyDecrypt(byte ctrIndex, byte keyType, byte[] encryptedData)
        {
            ExigirUsuario();
            byte[] blob;
            if (!Contenedor_(ctrIndex).Llaves.TryGetValue(keyType, out blob)) throw new ArgumentException("El contenedor no tiene llave " + keyType);
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportCspBlob(blob);
                return rsa.Decrypt(encryptedData, false);
            }
        }

        // ---- Propiedades ----

        private static byte[] Leer(Dictionary<byte, byte[]> props, byte property)
        {
            byte[] v;
            if (!props.TryGetValue(property, out v)) throw new ArgumentException("Propiedad no definida: " + property);
            return v;
        }

        public byte[] GetCardProperty(byte property, byte flags) { return Leer(estado.Propiedades, property); }

        public void SetCardProperty(byte property, byte[] data, byte flags)
        {
            if (!autenticados.Contains(RolAdmin)) throw new UnauthorizedAccessException("Se requiere el administrador");
            estado.Propiedades[property] = data;
        }

        public byte[] GetContainerProperty(byte ctrIndex, byte property, byte flags) { return Leer(Contenedor_(ctrIndex).Propiedades, property); }

        public void SetContainerProperty(byte ctrIndex, byte property, byte[] data, byte flags)
        {
            ExigirUsuario();
            Contenedor_(ctrIndex).Propiedades[property] = data;
        }

        // ---- Memoria y capacidades ----

        private int Usada()
        {
            Func<Nodo, int> suma = null;
            suma = n => (n.Datos == null ? 0 : n.Datos.Length) + n.Hijos.Values.Sum(suma);
            return suma(estado.Raiz) + estado.Contenedores.Values.Sum(c => c.Llaves.Values.Sum(b => b.Length));
        }

        private void Reservar(int bytes)
        {
            if (bytes > GetMemory()) throw new OutOfMemoryException("Sin espacio en la tarjeta");
        }

        public int GetMemory() { return Capacidad - Usada(); }

        /// <summary>
        /// This collects the host process's memory, not the card's. Free space here is computed
        /// from stored bytes, so GetMemory gives the same value before and after.
        /// </summary>
        public void ForceGarbageCollector() { GC.Collect(); }

        /// <summary>Bytes libres, contenedores libres y máximo de contenedores.</summary>
        public int[] QueryFreeSpace()
        {
            return new[] { GetMemory(), MaxContenedores - estado.Contenedores.Count, MaxContenedores };
        }

        /// <summary>Tamaños RSA en bits: mínimo, por defecto, máximo e incremento.</summary>
        public int[] QueryKeySizes() { return new[] { 512, 1024, 2048, 512 }; }

        public void SetHostVersion(uint hostVersion) { versionHost = hostVersion; }

        // ---- Respaldo del estado (archivos, contenedores, roles y propiedades) ----

        public void SerializeData(string filename)
        {
            if (!autenticados.Contains(RolAdmin)) throw new UnauthorizedAccessException("Se requiere el administrador");
            using (FileStream fs = File.Create(filename)) new BinaryFormatter().Serialize(fs, estado);
        }

        public void DeSerializeData(string filename)
        {
            if (!autenticados.Contains(RolAdmin)) throw new UnauthorizedAccessException("Se requiere el administrador");
            using (FileStream fs = File.OpenRead(filename)) estado = (Estado)new BinaryFormatter().Deserialize(fs);
            autenticados.Clear();
        }

        // ---- Políticas ----

        public void ResourceAccessPolicyCheck(string resource, AccessType accessType)
        {
            Exigir(Nodo_(resource), accessType, resource);
        }

        /// <summary>Solo el administrador carga o descarga ensamblados; Load exige que el archivo esté en la tarjeta.</summary>
        public void LifecycleStateChangePolicyCheck(string uri, string assemblyPath, LifecycleStateChange stateChange)
        {
            if (!autenticados.Contains(RolAdmin)) throw new UnauthorizedAccessException("Se requiere el administrador para " + stateChange + " de " + uri);
            if (stateChange == LifecycleStateChange.Load) Archivo(assemblyPath, AccessType.Read);
        }
    }
}
