/*
 * Pairs an alarm kind (event type, device class and object number) with its details (event id,
 * area numbers and category), and turns the pair into a list view row. Kind gives value equality
 * and hashing over its three fields, and a localized caption naming the class, the event type and,
 * with a model, the object's name. Details copies its area array on the way in and out, so callers
 * can't change the stored areas.
 */
using System;
using System.Windows.Forms;
using ZENBEZA.Config;

namespace ZENBEZA.Utilities
{
    public class ControlAreaAlarm
    {
        private readonly Kind _key;

        private readonly Details _value;

        public ControlAreaAlarm(Kind kind, Details details)
        {
            _key = kind;
            _value = details;
        }

        public Kind Key
        {
            get { return _key; }
        }

        public Details Value
        {
            get { return _value; }
        }

        /// <summary>
        /// The row text is Key's caption without a model, and Tag holds this alarm. The image index
        /// is the position of Key's class in imageIndexes, or -1 when it is absent.
        /// </summary>
        public ListViewItem AsListViewItem(params ClassID[] imageIndexes)
        {
            return new ListViewItem(Key.ToString())
            {
                ImageIndex = Array.FindIndex(imageIndexes, MatchClassIndex),
                Tag = this
            };
        }

        private bool MatchClassIndex(ClassID x)
        {
            return x == Key.ClassId;
        }

        public struct Details
        {
            private readonly short _eventId;
            private readonly int[] _areas;
            private readonly EventCategory _eventCategory;

            public Details(short eventId, int[] areas, EventCategory eventCategory)
            {
                _eventId = eventId;
                // Copied, so later changes to the caller's array don't reach the stored areas;
                // null stays null.
                _areas = areas != null ? (int[])areas.Clone() : null;
                _eventCategory = eventCategory;
            }

            public short EventId
            {
                get { return _eventId; }
            }

            public int[] Areas
            {
                get
                {
                    // A default Details, or one built with null areas, returns an empty array.
                    // Otherwise each call returns a fresh copy, so writes to the result don't
                    // reach the stored areas.
                    if (_areas == null)
                    {
                        return new int[0];
                    }

                    return (int[])_areas.Clone();
                }
            }

            public EventCategory EventCategory
            {
                get { return _eventCategory; }
            }
        }

        public struct Kind
        {
            private readonly EventType _eventType;
            private readonly ClassID _classId;
            private readonly short _objectNumber;

            public Kind(EventType eventType, ClassID classId, short objectNumber)
            {
                _eventType = eventType;
                _classId = classId;
                _objectNumber = objectNumber;
            }

            public EventType EventType
            {
                get { return _eventType; }
            }

            public ClassID ClassId
            {
                get { return _classId; }
            }

            public short ObjectNumber
            {
                get { return _objectNumber; }
            }

            public override int GetHashCode()
            {
                // Fields overlap in bits and can collide, but equal kinds always hash alike
                // because Equals compares the same three fields.
                return (int)_eventType << 24 ^ (int)_classId << 16 ^ _objectNumber;
            }

            /// <summary>
            /// Returns a value indicating whether this instance is equal to another object.
            /// </summary>
            /// <param name="obj">The object to compare with this instance.</param>
            /// <returns>true if the object is an equal kind</returns>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                // Any non-Kind object gives false, so the cast below can't throw.
                if (obj is Kind == false)
                {
                    return false;
                }

                Kind other = (Kind)obj;
                return _eventType == other._eventType && _classId == other._classId && _objectNumber == other._objectNumber;
            }

            public override string ToString()
            {
                return ToString(null);
            }

            public string ToString(IControlGeneric model)
            {
                // Resource keys come from the event type's enum name and the class's numeric id,
                // and the class text is formatted with the object number.
                string eventTypeName = CultureResources.GetString("EventType_" + EventType.ToString());

                string classIdName = CultureResources.Format("ClassId_" + ((int)ClassId).ToString(), ObjectNumber);

                // With a model, the class is mapped to a device kind to fetch the object name. A
                // non-empty name gives C: "E" N, and a missing or empty name gives C: E, where C
                // is the class text and E the event text.
                string objectName = model != null ? model.GetObjectName(EventLogUtils.ClassID2ZENBEZADevices(ClassId), ObjectNumber) : null;
                if (!string.IsNullOrEmpty(objectName))
                {
                    return string.Format("{0}: \"{1}\" {2}", classIdName, eventTypeName, objectName);
                }
                return string.Format("{0}: {1}", classIdName, eventTypeName);
            }
        }
    }
}
