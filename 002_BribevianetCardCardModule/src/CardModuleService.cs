/*
 * Client-side proxy for the card module: each property and method forwards its arguments unchanged
 * to the object in the inherited _tp field, cast to CardModuleService, and returns that object's
 * result. No member holds state, checks arguments or catches exceptions, so any validation, error
 * or access decision comes from the object behind _tp. Before any member is used, _tp must refer
 * to a CardModuleService. If it is null, the cast yields null and the call throws
 * NullReferenceException; if it holds another type, the cast throws InvalidCastException.
 */
using System;
using System.Runtime.Remoting.Services;
using Bribevia.netCard.CardModuleInterface;

namespace Bribevia.netCard.CardModule
{
    /// <summary>
    /// Opting out of CLS compliance is needed because SetHostVersion exposes a uint parameter, and
    /// uint is not a CLS-compliant type.
    /// </summary>
    [CLSCompliant(false)]
    public class CardModuleService : RemotingClientProxy, ICardModuleInterface
    {
        /// <summary>
        /// The constructor does nothing, so _tp keeps whatever value the base class gives it, and
        /// callers must make sure it is set before using any member.
        /// </summary>
        public CardModuleService()
        {
        }

        public virtual bool AdminPersonalized
        {
            // Each getter reads the same property from the object behind _tp on every access;
            // nothing is cached, so repeated reads can each cost a round trip.
            get { return ((CardModuleService)_tp).AdminPersonalized; }
        }

        public virtual string Version
        {
            get { return ((CardModuleService)_tp).Version; }
        }

        public virtual bool UserPersonalized
        {
            get { return ((CardModuleService)_tp).UserPersonalized; }
        }

        /// <summary>
        /// Unlike the neighbouring properties, SerialNumber is not virtual, so a subclass cannot
        /// override it.
        /// </summary>
        public byte[] SerialNumber
        {
            get { return ((CardModuleService)_tp).SerialNumber; }
        }

        /// <summary>
        /// Both PIN arrays and maxTries are handed on as they are; this class checks neither
        /// lengths, role values nor the retry count.
        /// </summary>
        public virtual void ChangeReferenceData(byte mode, byte role, byte[] oldPin, byte[] newPin, int maxTries)
        {
            ((CardModuleService)_tp).ChangeReferenceData(mode, role, oldPin, newPin, maxTries);
        }

        public virtual int GetTriesRemaining(byte role)
        {
            return ((CardModuleService)_tp).GetTriesRemaining(role);
        }

        /// <summary>
        /// keyValue is passed along whether or not keyImport is set, so any rule linking the two is
        /// enforced by the target.
        /// </summary>
        public virtual void CreateCAPIContainer(byte ctrIndex, bool keyImport, byte keySpec, int keySize, byte[] keyValue)
        {
            ((CardModuleService)_tp).CreateCAPIContainer(ctrIndex, keyImport, keySpec, keySize, keyValue);
        }

        public virtual void DeleteCAPIContainer(byte ctrIndex)
        {
            ((CardModuleService)_tp).DeleteCAPIContainer(ctrIndex);
        }

        public virtual byte[] GetCAPIContainer(byte ctrIndex)
        {
            return ((CardModuleService)_tp).GetCAPIContainer(ctrIndex);
        }

        public virtual byte[] PrivateKeyDecrypt(byte ctrIndex, byte keyType, byte[] encryptedData)
        {
            // Decryption happens in the object behind _tp; only the encrypted bytes go out and the
            // decrypted result comes back.
            return ((CardModuleService)_tp).PrivateKeyDecrypt(ctrIndex, keyType, encryptedData);
        }

        public virtual void CreateFile(string path, byte[] acls, int initialSize)
        {
            ((CardModuleService)_tp).CreateFile(path, acls, initialSize);
        }

        public virtual void CreateDirectory(string path, byte[] acls)
        {
            ((CardModuleService)_tp).CreateDirectory(path, acls);
        }

        public virtual void WriteFile(string path, byte[] data)
        {
            ((CardModuleService)_tp).WriteFile(path, data);
        }

        public virtual byte[] ReadFile(string path, int maxBytesToRead)
        {
            // maxBytesToRead is forwarded without bounds checking, so zero or negative values
            // reach the target unchanged.
            return ((CardModuleService)_tp).ReadFile(path, maxBytesToRead);
        }

        public virtual void DeleteFile(string path)
        {
            ((CardModuleService)_tp).DeleteFile(path);
        }

        public virtual void DeleteDirectory(string path)
        {
            ((CardModuleService)_tp).DeleteDirectory(path);
        }

        public virtual string[] GetFiles(string path)
        {
            return ((CardModuleService)_tp).GetFiles(path);
        }

        public virtual byte[] GetFileProperties(string path)
        {
            return ((CardModuleService)_tp).GetFileProperties(path);
        }

        public virtual void ChangeAuthenticatorEx(byte mode, byte oldRole, byte[] oldPin, byte newRole, byte[] newPin, int maxTries)
        {
            ((CardModuleService)_tp).ChangeAuthenticatorEx(mode, oldRole, oldPin, newRole, newPin, maxTries);
        }

        public virtual byte[] GetContainerProperty(byte ctrIndex, byte property, byte flags)
        {
            return ((CardModuleService)_tp).GetContainerProperty(ctrIndex, property, flags);
        }

        public virtual void SetContainerProperty(byte ctrIndex, byte property, byte[] data, byte flags)
        {
            ((CardModuleService)_tp).SetContainerProperty(ctrIndex, property, data, flags);
        }

        public virtual void SetCardProperty(byte property, byte[] data, byte flags)
        {
            ((CardModuleService)_tp).SetCardProperty(property, data, flags);
        }

        public int GetMemory()
        {
            // GetMemory, ForceGarbageCollector and RecursiveDelete are non-virtual like
            // SerialNumber, so a subclass cannot redirect them.
            return ((CardModuleService)_tp).GetMemory();
        }

        public void ForceGarbageCollector()
        {
            ((CardModuleService)_tp).ForceGarbageCollector();
        }

        public void RecursiveDelete(string path)
        {
            ((CardModuleService)_tp).RecursiveDelete(path);
        }

        public virtual byte[] GetChallenge()
        {
            // Any link between a challenge returned here and a later ExternalAuthenticate response
            // is kept by the target, since this class stores nothing between calls.
            return ((CardModuleService)_tp).GetChallenge();
        }

        public virtual void ExternalAuthenticate(byte[] response)
        {
            ((CardModuleService)_tp).ExternalAuthenticate(response);
        }

        public virtual void VerifyPin(byte role, byte[] pin)
        {
            ((CardModuleService)_tp).VerifyPin(role, pin);
        }

        public virtual bool IsAuthenticated(byte role)
        {
            return ((CardModuleService)_tp).IsAuthenticated(role);
        }

        public virtual int[] QueryFreeSpace()
        {
            return ((CardModuleService)_tp).QueryFreeSpace();
        }

        public virtual int[] QueryKeySizes()
        {
            return ((CardModuleService)_tp).QueryKeySizes();
        }

        public virtual void LogOut(byte role)
        {
            ((CardModuleService)_tp).LogOut(role);
        }

        /// <summary>
        /// filename is sent as a plain string, so the path is interpreted where the target object
        /// runs, not necessarily where the caller runs.
        /// </summary>
        public virtual void SerializeData(string filename)
        {
            ((CardModuleService)_tp).SerializeData(filename);
        }

        public virtual void DeSerializeData(string filename)
        {
            ((CardModuleService)_tp).DeSerializeData(filename);
        }

        /// <summary>
        /// hostVersion is the one uint parameter in the class, which is why the class carries
        /// CLSCompliant(false).
        /// </summary>
        public virtual void SetHostVersion(uint hostVersion)
        {
            ((CardModuleService)_tp).SetHostVersion(hostVersion);
        }

        public virtual byte[] GetChallengeEx(byte role)
        {
            return ((CardModuleService)_tp).GetChallengeEx(role);
        }

        public virtual byte[] AuthenticateEx(byte mode, byte role, byte[] pin)
        {
            return ((CardModuleService)_tp).AuthenticateEx(mode, role, pin);
        }

        /// <summary>
        /// roles is a single byte passed through unchanged; how its value is read is decided by the
        /// target.
        /// </summary>
        public virtual void DeauthenticateEx(byte roles)
        {
            ((CardModuleService)_tp).DeauthenticateEx(roles);
        }

        public virtual byte[] GetCardProperty(byte property, byte flags)
        {
            return ((CardModuleService)_tp).GetCardProperty(property, flags);
        }

        /// <summary>
        /// The two policy checks return nothing, so a failed check can only reach the caller as an
        /// exception thrown by the target, which passes through here uncaught.
        /// </summary>
        public virtual void ResourceAccessPolicyCheck(string resource, SmartCard.AccessType accessType)
        {
            ((CardModuleService)_tp).ResourceAccessPolicyCheck(resource, accessType);
        }

        public virtual void LifecycleStateChangePolicyCheck(string uri, string assemblyPath, SmartCard.LifecycleStateChange stateChange)
        {
            ((CardModuleService)_tp).LifecycleStateChangePolicyCheck(uri, assemblyPath, stateChange);
        }
    }
}
