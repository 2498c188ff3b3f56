/*
 * Base for models filled from one received byte sequence. Init first marks the model Invalid and
 * rejects null, empty or tab-free data. It then hands the bytes to AnalysisDataList and, only if
 * that returns without throwing, sets EventTypeEnum to ModelType. Any exception during parsing
 * leaves the model Invalid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CaoProv.BRILANIX.Velvenor.Model
{
    public abstract partial class BaseModel
    {
        protected abstract VelvenorEventType ModelType { get; }

        public VelvenorEventType EventTypeEnum { get; protected set; }
        public string MachineName { get; protected set; }
        public int SeqID { get; protected set; }

        public BaseModel()
        {
            this.EventTypeEnum = VelvenorEventType.Invalid;
        }

        public void Init(List<byte> data)
        {
            try
            {
                // Resetting first ensures a reused instance cannot keep an earlier valid type when
                // this call fails.
                this.EventTypeEnum = VelvenorEventType.Invalid;
                if (!this.SetPropaties(data)) { return; }
                this.AnalysisDataList(data);
                this.EventTypeEnum = this.ModelType;
            }
            catch (Exception) { this.EventTypeEnum = VelvenorEventType.Invalid; }
        }

        private bool SetPropaties(List<byte> targetData)
        {
            if (this.IsInvalidDataList(targetData)) { this.EventTypeEnum = VelvenorEventType.Invalid; return false; }

            return true;
        }

        protected virtual bool IsInvalidDataList(List<byte> dataList)
        {
            // Requiring a TAB byte matches VelvenorParser.GetVelvenorEventType, which also treats
            // tab-free data as invalid because the event name ends at the first tab.
            return dataList == null || dataList.Count == 0 || !dataList.Contains(VelvenorParser.TAB);
        }
    }
}
