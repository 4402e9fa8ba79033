/*
 * Wraps one DER-encoded time-stamp request. The constructor parses the bytes with Bouncy Castle's
 * TimeStampRequest and caches the policy, nonce, hash algorithm OID and imprint digest for the
 * getters. The parsed request is kept so that GetDerEncoded can re-encode it, which
 * TSR.ValidateRequest and the provider's send path rely on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1.Tsp;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;

namespace TimeStampingClientServices
{
    public class TSQ
    {
        private bool certReq;
        private ICollection extensions;
        private string hashAlgorithmOid;
        private byte[] hashedMsg;
        private BigInteger nonce;
        private string reqPolicy;
        private TimeStampRequest tsq;

        public TSQ(byte[] asnRequest)
        {
            // Malformed bytes make this parse throw, so no TSQ is created from them.
            tsq = new TimeStampRequest(asnRequest);
            reqPolicy = tsq.ReqPolicy;
            nonce = tsq.Nonce;
            hashAlgorithmOid = tsq.MessageImprintAlgOid;
            hashedMsg = tsq.GetMessageImprintDigest();
        }

        public bool GetCertReq()
        {
            return certReq;
        }

        public byte[] GetDerEncoded()
        {
            return tsq.GetEncoded();
        }

        public ICollection GetExtensions()
        {
            if (extensions != null)
            {
                return new ArrayList(extensions);
            }
            return null;
        }

        public string GetHashAlgorithmOid()
        {
            return hashAlgorithmOid;
        }

        public byte[] GetHashedMsg()
        {
            // Unlike TSR.GetHashedMsg, this returns the stored array itself rather than a copy.
            if (hashedMsg != null)
            {
                return hashedMsg;
            }
            return null;
        }

        public BigInteger GetNonce()
        {
            return nonce;
        }

        public String GetReqPolicy()
        {
            return reqPolicy;
        }
    }
}
