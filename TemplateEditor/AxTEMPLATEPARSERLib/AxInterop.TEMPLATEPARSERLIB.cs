/*
 * Relays each callback of the template parser's event interface to its owning AxTemplateParser.
 * Every handler packs its arguments into a matching event-arguments object and hands it to the
 * parent's RaiseOn method for that event, with the parent as sender. Only ValidateShareData
 * carries data back, copying its two ref values out of the event object after the raise.
 */
namespace AxTEMPLATEPARSERLib
{
    using System;


    public class AxTemplateParserEventMulticaster : TEMPLATEPARSERLib._DTemplateParserEvents
    {
        
        /// <summary>
        /// The control whose RaiseOn methods every handler calls. It is set once in the constructor
        /// and dereferenced on each event, so a null parent fails at the first callback.
        /// </summary>
        private AxTemplateParser parent;
        
        public AxTemplateParserEventMulticaster(AxTemplateParser parent)
        {
            this.parent = parent;
        }
        
        /// <summary>
        ///Handle the WriteElement event.
        /// </summary>
        public virtual void WriteElement(short templateIndex, short tokenType, string data, short dataLength, short recordLength, short justification, string sharePrefix, string displayString, string token, short recordStatus, short splValue, System.Boolean leadZero) {
            _DTemplateParserEvents_WriteElementEvent e = new _DTemplateParserEvents_WriteElementEvent(templateIndex, tokenType, data, dataLength, recordLength, justification, sharePrefix, displayString, token, recordStatus, splValue, leadZero);
            // The parent, not this relay object, is passed as the sender seen by subscribers.
            this.parent.RaiseOnWriteElement(this.parent, e);
        }
        
        /// <summary>
        ///Handle the ValidateShareData event.
        /// </summary>
        public virtual void ValidateShareData(string szFieldName, ref short nValid, ref short nDefLen) {
            // The incoming ref values seed the event object, so handlers see the caller's nValid
            // and nDefLen before changing them.
            _DTemplateParserEvents_ValidateShareDataEvent e = new _DTemplateParserEvents_ValidateShareDataEvent(szFieldName, nValid, nDefLen);
            this.parent.RaiseOnValidateShareData(this.parent, e);
            // Copying back after the raise lets handlers report validity and default length. For
            // example, a handler setting e.nValid to 0 makes nValid 0 on return.
            nValid = e.nValid;
            nDefLen = e.nDefLen;
        }
        
        /// <summary>
        ///Handle the WriteTemplate event.
        /// </summary>
        public virtual void WriteTemplate(short iD, short nStatus) {
            _DTemplateParserEvents_WriteTemplateEvent e = new _DTemplateParserEvents_WriteTemplateEvent(iD, nStatus);
            // Unlike ValidateShareData, this handler and the remaining ones return nothing, so any
            // changes to e are discarded.
            this.parent.RaiseOnWriteTemplate(this.parent, e);
        }
        
        /// <summary>
        ///Handle the WriteChild event.
        /// </summary>
        public virtual void WriteChild(short childID, short templateID) {
            _DTemplateParserEvents_WriteChildEvent e = new _DTemplateParserEvents_WriteChildEvent(childID, templateID);
            this.parent.RaiseOnWriteChild(this.parent, e);
        }
        
        /// <summary>
        ///Handle the WriteParent event.
        /// </summary>
        public virtual void WriteParent(short parentID, short templateID) {
            _DTemplateParserEvents_WriteParentEvent e = new _DTemplateParserEvents_WriteParentEvent(parentID, templateID);
            this.parent.RaiseOnWriteParent(this.parent, e);
        }
        
        /// <summary>
        ///Handle the GetSDElement event.
        /// </summary>
        public virtual void GetSDElement(string sDElement) {
            _DTemplateParserEvents_GetSDElementEvent e = new _DTemplateParserEvents_GetSDElementEvent(sDElement);
            this.parent.RaiseOnGetSDElement(this.parent, e);
        }
    }
}
