/*
 * Describes a batch definition, its state and a list of labeled values with validation limits, and
 * serializes all of it in a fixed binary order. The outer ToStream writes status and id-input type
 * as Int32, then batch id, definition name, start and stop times, a label count and each
 * BatchLabelData in turn. FromStream reads the same order, and GetStreamSize sums the matching
 * sizes. Labels are nested classes with their own streaming, and their flag mask drives the
 * IsNumeric and IsObligatory checks.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Nordemex.Core.Data
{
    public class DBatchBatchDefinition : IStreamable
    {
        /// <summary>
        /// Enums are stored as their Int32 values, so the numbers in Status and IDDefType must stay
        /// fixed for existing streams to read back.
        /// </summary>
        public DBatchBatchDefinition.Status BatchStatus = Status.NotInstalled;
        /// <summary>Definovat, zda se na vstup BatchIdName pro tento batch obsluha próptá, nebo zda ji generuje</summary>
        public DBatchBatchDefinition.IDDefType BatchIdInputType = IDDefType.Unset;
        /// <summary>unikátní jméno (id) definice Batche</summary>
        public string BatchDefName = "";
        /// <summary>jméno příslušného batche. Jeho unikátnost bude dána generováním nebo zadáváním oprátora</summary>
        public string BatchId = "";
        /// <summary>Kdy batch startovat</summary>
        public System.DateTime StartTime = default(System.DateTime);
        /// <summary>Kdy batch zastavovat</summary>
        public System.DateTime StopTime = default(System.DateTime);
        /// <summary>Seznam zadávaných informací a podmínek</summary>
        public List<DBatchBatchDefinition.BatchLabelData> Data = new List<BatchLabelData>();

        /// <summary>
        /// Every field keeps its initializer here: NotInstalled, Unset, empty strings, default
        /// times and an empty Data list.
        /// </summary>
        public DBatchBatchDefinition()
        {
        }

        /// <summary>Copy constructor</summary>
        public DBatchBatchDefinition(DBatchBatchDefinition other)
        {
            this.BatchStatus = other.BatchStatus;
            this.BatchIdInputType = other.BatchIdInputType;
            
            this.BatchId = other.BatchId;
            this.BatchDefName = other.BatchDefName;
            this.StartTime = other.StartTime;
            this.StopTime = other.StopTime;

            // The labels go into this instance's own list, but BatchLabelData is a class, so both
            // definitions share the same label objects and an edit through one shows in the other.
            foreach (BatchLabelData label in other.Data)
            {
                this.Data.Add(label);
            }
        }

        public enum IDDefType { Unset = 0, ManualInput = 1, Generate = 2, FromTag = 3 }

        public int GetStreamSize()
        {
            int nDataSize = 8; // BatchStatus + BatchIdInputType

            nDataSize += Serializer.StringSize(this.BatchId);
            nDataSize += Serializer.StringSize(this.BatchDefName);

            nDataSize += Serializer.SystemtimeSize();//start
            nDataSize += Serializer.SystemtimeSize();//stop

            nDataSize += 4;// Data count

            // Each label adds 24 fixed bytes plus its three strings and one timestamp, as
            // BatchLabelData.GetStreamSize computes.
            foreach (BatchLabelData label in this.Data)
            {
                nDataSize += label.GetStreamSize();
            }
            return nDataSize;
        }

        public bool ToStream(BinaryWriter writer)
        {
            writer.Write((int)this.BatchStatus);
            writer.Write((int)this.BatchIdInputType);

            Serializer.StringToStream(this.BatchId, writer);
            Serializer.StringToStream(this.BatchDefName, writer);

            Serializer.SystemtimeToStream(this.StartTime, writer);
            Serializer.SystemtimeToStream(this.StopTime, writer);

            writer.Write(this.Data.Count);
            foreach (BatchLabelData label in this.Data)
            {
                // Writing stops at the first label that fails, leaving the bytes already written
                // in the stream.
                if (!label.ToStream(writer))
                    return false;
            }
            return true;
        }

        public bool FromStream(BinaryReader reader)
        {
            this.BatchStatus = (Status)reader.ReadInt32();
            this.BatchIdInputType = (IDDefType)reader.ReadInt32();

            Serializer.StringFromStream(ref this.BatchId, reader);
            Serializer.StringFromStream(ref this.BatchDefName, reader);

            Serializer.SystemtimeFromStream(ref this.StartTime, reader);
            Serializer.SystemtimeFromStream(ref this.StopTime, reader);

            int nCount = reader.ReadInt32();
            // Data is cleared only after the header fields are read, so reading into an existing
            // instance drops its old labels, and a count of zero or less leaves it empty.
            this.Data.Clear();

            for (int i = 0; i <= nCount - 1; i++)
            {
                DBatchBatchDefinition.BatchLabelData label = new DBatchBatchDefinition.BatchLabelData();

                // On failure this returns false, with Data holding only the labels read so far.
                if (!label.FromStream(reader))
                    return false;

                this.Data.Add(label);
            }

            return true;
        }

        public enum Status { NotInstalled = 0, Idle = 1, WaitingForStart = 2, Running = 3, Stopped = 4 }

        /// <summary>
        /// Each value is a single bit, so Description can hold several at once; for example, 5 is
        /// NumberType plus Obligatory, and both IsNumeric and IsObligatory then return true.
        /// </summary>
        public enum LabelMask { Unset = 0, NumberType = 1, FromTag = 2, Obligatory = 4, AllowEntryDuringBatch = 8 }

        public class BatchLabelData : IStreamable
        {
            public DBatchBatchDefinition.LabelMask Description = LabelMask.Unset;
            public string Value = "";
            public string Name = "";

            public double ValidMinValue;
            public double ValidMaxValue;
            /// <summary>maximalni delka validace pouze pokud je byty toto pole je vetsi nez nula</summary>
            public int ValidMaxLen;

            public string ValidationMask = "";

            public bool IsNumeric
            {
                get
                {
                    if ((this.Description & LabelMask.NumberType) == LabelMask.NumberType)
                        return true;
                    else
                        return false;
                }
            }
            /// <summary>
            /// Any label without the NumberType bit counts as text, including one left at Unset.
            /// </summary>
            public bool IsText
            {
                get { return !this.IsNumeric; }
            }

            public bool IsObligatory
            {
                get
                {
                    if ((this.Description & LabelMask.Obligatory) == LabelMask.Obligatory)
                        return true;
                    else
                        return false;
                }
            }

            /// <summary> Kdy byl prijmut from the batch</summary>
            public System.DateTime Timestamp = System.DateTime.Now;

            /// <summary>
            /// This size must stay in step with ToStream, which writes the strings, the timestamp,
            /// then the Int32 mask, two doubles and the Int32 length.
            /// </summary>
            public int GetStreamSize()
            {
                int nDataSize = 0;

                nDataSize += Serializer.StringSize(this.Name);
                nDataSize += Serializer.StringSize(this.Value);
                nDataSize += Serializer.StringSize(this.ValidationMask);

                nDataSize += Serializer.SystemtimeSize();

                nDataSize += 4; //Description
                nDataSize += 4 + 8 + 8; // validmaxlen + 2x double

                return nDataSize;
            }

            public bool ToStream(BinaryWriter writer)
            {
                Serializer.StringToStream(Name, writer);
                Serializer.StringToStream(Value, writer);
                Serializer.StringToStream(ValidationMask, writer);

                Serializer.SystemtimeToStream(Timestamp, writer);

                writer.Write((int)this.Description);

                // The doubles come before ValidMaxLen, matching the read order in FromStream,
                // because this write order, not the field declaration order, defines the layout.
                writer.Write(this.ValidMinValue);
                writer.Write(ValidMaxValue);
                writer.Write(ValidMaxLen);

                return true;
            }

            public bool FromStream(BinaryReader reader)
            {
                Serializer.StringFromStream(ref this.Name, reader);
                Serializer.StringFromStream(ref this.Value, reader);
                Serializer.StringFromStream(ref this.ValidationMask, reader);

                // The DateTime.Now value set at construction is overwritten with the stored
                // timestamp.
                Serializer.SystemtimeFromStream(ref this.Timestamp, reader);

                this.Description = (LabelMask)reader.ReadInt32();

                this.ValidMinValue = reader.ReadDouble();
                this.ValidMaxValue = reader.ReadDouble();
                this.ValidMaxLen = reader.ReadInt32();

                return true;
            }
        }// class BatchLabelData

    }

}
