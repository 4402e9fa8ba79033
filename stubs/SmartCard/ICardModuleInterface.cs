// Stand-in: interfaz del módulo de tarjeta (card module) del SDK de la tarjeta .NET, con solo los
// miembros que CardModuleService implementa, y los tipos SmartCard.AccessType y
// SmartCard.LifecycleStateChange que esos miembros nombran.
using System;

namespace Bribevia.netCard.CardModuleInterface
{
    public interface ICardModuleInterface
    {
        bool AdminPersonalized { get; }
        string Version { get; }
        bool UserPersonalized { get; }
        byte[] SerialNumber { get; }
        void ChangeReferenceData(byte mode, byte role, byte[] oldPin, byte[] newPin, int maxTries);
        int GetTriesRemaining(byte role);
        void CreateCAPIContainer(byte ctrIndex, bool keyImport, byte keySpec, int keySize, byte[] keyValue);
        void DeleteCAPIContainer(byte ctrIndex);
        byte[] GetCAPIContainer(byte ctrIndex);
        byte[] PrivateKeyDecrypt(byte ctrIndex, byte keyType, byte[] encryptedData);
        void CreateFile(string path, byte[] acls, int initialSize);
        void CreateDirectory(string path, byte[] acls);
        void WriteFile(string path, byte[] data);
        byte[] ReadFile(string path, int maxBytesToRead);
        void DeleteFile(string path);
        void DeleteDirectory(string path);
        string[] GetFiles(string path);
        byte[] GetFileProperties(string path);
        void ChangeAuthenticatorEx(byte mode, byte oldRole, byte[] oldPin, byte newRole, byte[] newPin, int maxTries);
        byte[] GetContainerProperty(byte ctrIndex, byte property, byte flags);
        void SetContainerProperty(byte ctrIndex, byte property, byte[] data, byte flags);
        void SetCardProperty(byte property, byte[] data, byte flags);
        int GetMemory();
        void ForceGarbageCollector();
        void RecursiveDelete(string path);
        byte[] GetChallenge();
        void ExternalAuthenticate(byte[] response);
        void VerifyPin(byte role, byte[] pin);
        bool IsAuthenticated(byte role);
        int[] QueryFreeSpace();
        int[] QueryKeySizes();
        void LogOut(byte role);
        void SerializeData(string filename);
        void DeSerializeData(string filename);
        void SetHostVersion(uint hostVersion);
        byte[] GetChallengeEx(byte role);
        byte[] AuthenticateEx(byte mode, byte role, byte[] pin);
        void DeauthenticateEx(byte roles);
        byte[] GetCardProperty(byte property, byte flags);
        void ResourceAccessPolicyCheck(string resource, SmartCard.AccessType accessType);
        void LifecycleStateChangePolicyCheck(string uri, string assemblyPath, SmartCard.LifecycleStateChange stateChange);
    }
}

namespace SmartCard
{
    /// <summary>Acceso pedido sobre un recurso; los valores son los bits de cada byte de ACL de un archivo.</summary>
    [Flags]
    public enum AccessType
    {
        Execute = 1,
        Write = 2,
        Read = 4
    }

    /// <summary>Cambio de ciclo de vida de un ensamblado de la tarjeta.</summary>
    public enum LifecycleStateChange
    {
        Load,
        Unload
    }
}
