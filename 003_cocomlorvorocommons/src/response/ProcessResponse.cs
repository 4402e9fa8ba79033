/*
 * Gathers a process outcome: a success flag plus an ordered list of MessageResponse entries,
 * appended one at a time by addMessage in insertion order.
 */
using co.com.lorvoro.commons;
using System;
using System.Collections.Generic;

namespace co.com.lorvoro.commons.response
{

    [Serializable()]
    public class ProcessResponse
    {

        /// <summary>
        /// Defaults to false until setExito is called.
        /// </summary>
        private bool exito;
        private LinkedList<MessageResponse> messageResponse;

        public ProcessResponse() {
            // Starting with an empty list lets addMessage append straight away without creating
            // one.
            messageResponse = new LinkedList<MessageResponse>();
        }


        public bool isExito()
        {
            return exito;
        }

        public LinkedList<MessageResponse> getMessageResponse()
        {
            return messageResponse;
        }

        public void setExito(Boolean exito)
        {
            this.exito = exito;
        }

        public void setMessageResponse(LinkedList<MessageResponse> messageResponse)
        {
            this.messageResponse = messageResponse;
        }
        
        
        public void addMessage(MessageResponse messageResponse)
        {
            this.messageResponse.AddLast(messageResponse);
        }
          
    }
}
