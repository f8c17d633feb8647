/*
 * Splits the text after the type byte into '*'-separated event records, and each record into at
 * most four comma fields. The last field, the event's data, may therefore hold commas:
 * "7,100,200,a,b" gives type 7, start 100, end 200 and data "a,b". A one-byte message leaves the
 * list empty.
 */
using System;
using System.Collections.Generic;

namespace Server
{
    // [type][text "type,startTime,endTime,data*..."] decimal numbers, the event's data last; nothing after [type] when none is active
    public class ActiveSpecialEventsMessage : BaseMessage
    {
        public readonly List<SpecialEvent> specialEvents = new List<SpecialEvent>();

        public ActiveSpecialEventsMessage(byte[] data) : base(data)
        {
            try
            {
                if (data.Length > 1)
                {
                    foreach (string record in BytesToString(data, 1).Split('*'))
                    {
                        string[] fields = record.Split(new char[] { ',' }, 4);
                        // The constructor takes type, data, start, end, which is not the order
                        // they are sent in.
                        specialEvents.Add(new SpecialEvent(int.Parse(fields[0]), fields[3], int.Parse(fields[1]), int.Parse(fields[2])));
                    }
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
