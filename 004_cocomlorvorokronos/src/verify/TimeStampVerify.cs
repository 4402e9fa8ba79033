/*
 * Checks a stored time-stamp response against a document. verifyStamp parses the response bytes
 * and rejects any failure info or a status other than granted. It then compares the token's
 * message imprint with the document, hashing the document first with the token's algorithm unless
 * it is already a digest. Last, it checks that the TSA certificate was valid at the stamped time.
 * Most negative outcomes come back as a response with exito false and a coded message, while a
 * certificate not yet valid throws KronosException T123.
 */
using System;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Security.Certificates;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Asn1.Cmp;
using co.com.lorvoro.kronos.verify;
using co.com.lorvoro.kronos.response;
using co.com.lorvoro.kronos.exception;
using co.com.lorvoro.kronos.utils;
using co.com.lorvoro.commons;
using co.com.lorvoro.commons.messages;

namespace co.com.lorvoro.kronos.verify
{
    [Serializable] 
    public class TimeStampVerify
    {
        private TSAVerificationParameters parameters;

        /// <summary>
        /// validate() runs before the parameters are stored, so a constructed verifier always holds
        /// parameters that passed it.
        /// </summary>
        public TimeStampVerify(TSAVerificationParameters parameters)
        {
            parameters.validate();

            this.parameters = parameters;
        }

        /**
         *  Método que se encarga de realizar la validación del estampado de tiempo.
         *
         * @return ResponseTimeStamp.java
         */
        public ResponseTimeStamp verifyStamp()
        {
            ResponseTimeStamp response = new ResponseTimeStamp();

            // Se intenta crear el objeto TSR.
            TSR respTSR = new TSR(parameters.BytesTSR);

            PkiFailureInfo failure = respTSR.TSRResponseBC.GetFailInfo();
            int value = (failure == null) ? 0 : failure.IntValue;
            // The checks run in order: failure info, status, imprint, certificate. The first one
            // that fails sets the code; a failure value of 2, for example, gives T002 with the
            // message for key "T1102".
            if (value != TimeStampConstants.OK)
            {
                response.setExito(false);
                MessageResponse mr = new MessageResponse();
                mr.setCodigo("T002");
                mr.setMensaje(GetMessageFromResource.consultarMensajeRespuesta("T110" + value));
                response.getMessageResponse().AddLast(mr);
                return response;
            }
            else if (respTSR.TSRResponseBC.Status != TimeStampConstants.GRANTED && respTSR.TSRResponseBC.Status != TimeStampConstants.GRANTED_WITH_MODS)
            {
                response.setExito(false);
                MessageResponse mr = new MessageResponse();
                mr.setCodigo("T003");
                mr.setMensaje(GetMessageFromResource.consultarMensajeRespuesta("T120"));
                response.getMessageResponse().AddLast(mr);
                return response;
            }

            // El resumen se guarda aparte: los parámetros conservan los bytes dados
            byte[] bytesStampedFile = parameters.BytesStampedFile;
            // The algorithm comes from the token, so the document is hashed with whatever digest
            // the TSA recorded, and getHasHAlgorithm must recognise that name or it throws T105.
            // The comparison that follows uses base64 text, which is equal exactly when the byte
            // arrays are equal.
            if (parameters.IsHash == false)
            {
                System.Security.Cryptography.HashAlgorithm digestAlgorithm = TimeStampConstants.getHasHAlgorithm(respTSR.HashAlgorithm);

                try
                {
                    bytesStampedFile = digestAlgorithm.ComputeHash(parameters.BytesStampedFile);
                }
                catch (NoSuchAlgorithmException aex)
                {
                    throw new KronosException(KronosException.getMessage("T112"));
                }
            }
            // Se compara el hash de la estampa con el calculado del documento suministrado
            if (Convert.ToBase64String(bytesStampedFile) != Convert.ToBase64String(respTSR.HashedMsg))
            {
                response.setExito(false);
                MessageResponse mr = new MessageResponse();
                mr.setCodigo("T001");
                mr.setMensaje("Los hash de la estampa y el documento a verificar no coinciden.");
                response.getMessageResponse().AddLast(mr);
                return response;
            }

            // Se valida la vigencia del certificado de la TSA;
            try
            {
                // Validity is checked at the token's time, not the current time, so a certificate
                // that expired after stamping still passes. Expiry before that time returns T003
                // with the T122 message, while a start date after it throws T123.
                DotNetUtilities.FromX509Certificate(respTSR.TsaCertificate).CheckValidity(respTSR.TimeStamp);
            }
            catch (CertificateExpiredException e)
            {
                response.setExito(false);
                MessageResponse mr = new MessageResponse();
                mr.setCodigo("T003");
                mr.setMensaje(GetMessageFromResource.consultarMensajeRespuesta("T122"));
                response.getMessageResponse().AddLast(mr);
                return response;
            }
            catch (CertificateNotYetValidException e)
            {
                throw new KronosException(KronosException.getMessage("T123"));
            }

            response.setResponseTSR(respTSR);
            response.setExito(true);

            return response;
        }

    }
}
