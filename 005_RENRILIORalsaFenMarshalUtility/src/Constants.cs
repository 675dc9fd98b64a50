/*
 * Holds shared value types with no behavior: a marking-state enum whose extra names alias its
 * seven base values, and two field-only structs that carry one search result and one set of search
 * filters.
 */
using System;

namespace RENRILIO.RalsaFen.MarshalUtility
{
    public class Constants
    {
        public enum MarkingState
        {
            unmarked = 0,
            marked = 1,
            partialMarked = 2,
            selectable_by_inheritance = 3,
            selectable_by_inheritance_marked = 4,
            unselectable = 5,
            nomarking = 6,

            // Names the plug-in API uses for the same states.
            unmark = unmarked, Unmarked = unmarked,
            /// <summary>
            /// Like the line above, these are aliases with the same integer as their base member,
            /// so TransitionToMarked == partialMarked is true; ToString on a value with several
            /// names may return any one of them.
            /// </summary>
            mark = marked, Marked = marked, fullyMarked = marked, mark_positive = marked,
            partially_marked = partialMarked, partial_mark = partialMarked,
            partiallySelected = partialMarked, TransitionToMarked = partialMarked,
            inherited_unmark = selectable_by_inheritance, unmarked_by_inheritance = selectable_by_inheritance,
            inherited_mark = selectable_by_inheritance_marked, marked_by_inheritance = selectable_by_inheritance_marked,
            mark_loaded_positive = selectable_by_inheritance_marked,
            unselectableAndMarked = unselectable, UnmarkableForceUnmarked = unselectable,
            not_applicable = nomarking,
        };

        public struct Search_Result
        {
            //C++: search_result_t
            public string node_name;
            public string node_path;
            public bool is_container;
            public int object_type;
            public string save_time;
            /// <summary>
            /// A numeric time stored beside the text form in save_time; they are separate fields
            /// and nothing here keeps them in step.
            /// </summary>
            public Int64 unix_time;
            public string title;
        };

        public struct Search_Criteria
        {
            //Search filters
            public string search_string;
            public int search_type;
            public int object_type;
            public string author;
            public string title;
            public long size;
            public string path;
            /// <summary>
            /// In a default-constructed struct every bound is DateTime.MinValue.
            /// </summary>
            public System.DateTime backupTimeLowerBound;
            public System.DateTime backupTimeUpperBound;
            public System.DateTime creationDateLowerBound;
            public System.DateTime creationDateUpperBound;
            public System.DateTime modificationDateLowerBound;
            public System.DateTime modificationDateUpperBound;

        };
    }


}
