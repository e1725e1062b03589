/*
 * Holds the settings for a time period in one of five modes, with one nested struct per group of
 * settings and an Init method on each that sets its defaults. The outer Init picks Absolute mode
 * and rebuilds every nested part before calling its Init. All parts are value types, so each Init
 * must run on the stored field itself, as done here, or the defaults land on a copy. No
 * serialization is done here.
 */
using System;
using Nordemex.Core.Generation;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    public struct TimePeriodStruct
    {
        public ETimePeriodMode m_TimePeriodMode;
        public SAbsoluteRelative m_AbsoluteRelative;
        public SFixed m_Fixed;
        public SBatchBased m_BatchBased;
        public SOriginalTime m_OriginalTime;

        public void Init()
        {
            m_TimePeriodMode = ETimePeriodMode.Absolute;

            m_AbsoluteRelative = new SAbsoluteRelative();
            m_AbsoluteRelative.Init();

            m_Fixed = new SFixed();
            m_Fixed.Init();

            m_BatchBased = new SBatchBased();
            m_BatchBased.Init();

            m_OriginalTime = new SOriginalTime();
            m_OriginalTime.Init();
        }

        /// <summary>
        /// Absolute is 0, Relative 1, Fixed 2, Batch 3 and OriginalTimePeriod 4. The zero value is
        /// also what Init sets.
        /// </summary>
        public enum ETimePeriodMode : int { Absolute, Relative, Fixed, Batch, OriginalTimePeriod };

        public struct SAbsoluteRelative
        {
            public SPeriod m_StartPeriod;
            public SPeriod m_EndPeriod;

            public void Init()
            {
                m_StartPeriod = new SPeriod();
                m_EndPeriod = new SPeriod();

                m_StartPeriod.Init();
                m_EndPeriod.Init();
            }

            public struct SPeriod
            {
                //různé formáty
                public string m_strTimestamp;  //čas poslední akcualizace
                public FilterPeriod m_FilterPeriod;     //perioda filtování

                public void Init()
                {
                    m_FilterPeriod = FilterPeriod.RelativeTime;
                    m_strTimestamp = "";
                }
            }
        }

        public struct SFixed
        {
            public EType m_Type;
            public EPeriod m_Period;
            public Int32 m_iCount;
            public bool m_bDuration;
            public SDuration m_Duration;
            public SStartDatetime m_StartDatetime;

            public void Init()
            {
                m_Type = EType.Last;
                m_Period = EPeriod.hours;
                m_iCount = 1;
                m_bDuration = false;
                m_Duration = new SDuration();
                m_Duration.Init();
                // m_StartDatetime is not rebuilt with new first; a struct field always exists, so
                // Init sets its day to 1 and its time directly.
                m_StartDatetime.Init();
            }

            public enum EType : int { Last, Current };
            /// <summary>
            /// In this EPeriod minutes is 0 and hours is 1, so the period Init sets is stored as 1.
            /// </summary>
            public enum EPeriod : int { minutes, hours, days, weeks, months, quarters, years };

            public struct SDuration
            {
                public Int32 m_iCount;
                public EPeriod m_Period;

                public void Init()
                {
                    m_iCount = 1;
                    m_Period = EPeriod.hours;
                }

                /// <summary>
                /// This EPeriod starts at seconds = 1, so hours is 3 here but 1 in SFixed.EPeriod.
                /// The two enums share names but not values, and casting between them by number
                /// shifts the unit.
                /// </summary>
                public enum EPeriod : int { seconds = 1, minutes, hours, days, weeks, months, years };
            }

            public struct SStartDatetime
            {
                public Int32 m_iDay;
                public DateTime m_dtTime;

                public void Init()
                {
                    m_iDay = 1;
                    m_dtTime = new DateTime(1970, 2, 1);
                }
            }
        }

        public struct SBatchBased
        {
            public EMode m_Mode;
            public string m_strBatchName;
            public SLastCurrent m_LastCurrent;
            public string m_strAbsBatchId;
            public bool m_bTimeInterval;
            public STimeInterval m_TimeInterval;

            public void Init()
            {
                m_Mode = EMode.Last;
                m_strBatchName = "";

                m_LastCurrent = new SLastCurrent();
                m_LastCurrent.Init();

                m_strAbsBatchId = "";
                
                m_bTimeInterval = false;
                // STimeInterval has no Init, so after this both m_strBatchFrom and m_strBatchTo
                // are null, unlike m_strBatchName and m_strAbsBatchId, which become empty strings.
                m_TimeInterval = new STimeInterval();
            }

            /// <summary>
            /// Last is 0, Current 1, AbsoluteBatchID 2 and GoldenBatch 3; Init picks Last.
            /// </summary>
            public enum EMode : int { Last, Current, AbsoluteBatchID, GoldenBatch };

            public struct SLastCurrent
            {
                public Int32 m_iCount;       //vzít čas později
                public Int32 m_iDurationCount; 
                public bool m_bDuration; //vzít čas dřív

                public void Init()
                {
                    m_iCount = 1;
                    m_iDurationCount = 1;
                    m_bDuration = false;
                }
            }
            
            public struct STimeInterval
            {
                public string m_strBatchFrom;
                public string m_strBatchTo;
            }
        }

        public struct SOriginalTime
        {
            public bool m_bChange;
            public DateTime m_dtChangeTime;

            /// <summary>
            /// A new SOriginalTime has m_bChange false by default, so Init is what turns it on.
            /// </summary>
            public void Init()
            {
                m_bChange = true;
                m_dtChangeTime = new DateTime(1970, 2, 1);
            }
        }
    }
}
