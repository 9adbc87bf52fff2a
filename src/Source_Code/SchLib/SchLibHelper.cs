namespace SchLibGenerationTool.SchLib
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DXP;
    using SCH;

    using SchLibGenerationTool.Model;

    /// <summary>
    ///     Helps simplify/clean up repetitive code.
    /// </summary>
    public static class SchLibHelper
    {
        /// <summary>
        ///     Indicates whether or not a <seealso cref="IServerDocumentView" /> is a SchLib
        ///     document.
        /// </summary>
        /// <param name="documentView">
        ///     <seealso cref="IServerDocumentView" /> to check.
        /// </param>
        /// <returns>
        ///     True if it's a SchLib, false otherwise.
        /// </returns>
        public static bool IsSchLib(this IServerDocumentView documentView)
        {
            var ownerDocument = documentView.GetOwnerDocument();
            return string.Equals("SCHLIB", ownerDocument.GetKind(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        ///     Converts a <see cref="Sides" /> to a <see cref="TRotationBy90" />
        /// </summary>
        /// <param name="side">
        ///     <see cref="Sides" /> to convert.
        /// </param>
        /// <returns>
        ///     <see cref="TRotationBy90" /> with the appropriate orientation.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     Thrown if <paramref name="side" /> is not a proper value.
        /// </exception>
        public static TRotationBy90 ConvertOrientation(this Sides side)
        {
            switch (side)
            {
                case Sides.Bottom:
                    return TRotationBy90.eRotate270;
                case Sides.Right:
                    return TRotationBy90.eRotate0;
                case Sides.Top:
                    return TRotationBy90.eRotate90;
                case Sides.Left:
                    return TRotationBy90.eRotate180;
                default:
                    throw new ArgumentOutOfRangeException(string.Format("Sides does not contain {0}", side));
            }
        }

        /// <summary>
        ///     Converts a <see cref="TRotationBy90" /> to a <see cref="Sides" />.
        /// </summary>
        /// <param name="orientation">
        ///     <see cref="TRotationBy90" /> to convert.
        /// </param>
        /// <returns>
        ///     <see cref="Sides" /> with the appropriate orientation.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///    Thrown if <paramref name="orientation" /> is not a proper value.
        /// </exception>
        public static Sides ConvertSide(this TRotationBy90 orientation)
        {
            switch (orientation)
            {
                case TRotationBy90.eRotate270:
                    return Sides.Bottom;
                case TRotationBy90.eRotate0:
                    return Sides.Right;
                case TRotationBy90.eRotate90:
                    return Sides.Top;
                case TRotationBy90.eRotate180:
                    return Sides.Left;
                default:
                    throw new ArgumentOutOfRangeException(string.Format("TRotationBy90 does not contain {0}", orientation));
            }
        }

        /// <summary>
        ///     Performs a given function on a item without having to go 
        ///     through the process of constructing a iterator.
        /// </summary>
        /// <typeparam name="T">
        ///     Since we are filtering on object type of a single 
        ///     object is returned.
        /// </typeparam>
        /// <param name="container">
        ///     <see cref="ISch_BasicContainer" /> to perform the function on.
        /// </param>
        /// <param name="objectId">
        ///     <see cref="TObjectId" /> to filter on.
        /// </param>
        /// <param name="func">
        ///     The function to execute.
        /// </param>
        public static void ItemAction<T>(this ISch_BasicContainer container, TObjectId objectId, Func<T, bool> func) where T : class, ISch_BasicContainer
        {
            ItemAction(container, new TObjectSet { objectId }, func);
        }

        /// <summary>
        ///     Performs a given function on a item without having to go 
        ///     through the process of constructing a iterator.
        /// </summary>
        /// <typeparam name="T">
        ///     Since we are filtering on object type of a single 
        ///     object is returned.
        /// </typeparam>
        /// <param name="container">
        ///     <see cref="ISch_BasicContainer" /> to perform the function on.
        /// </param>
        /// <param name="objectIdList">
        ///     List of <seealso cref="TObjectId" />s to filter on.
        /// </param>
        /// <param name="func">
        ///     The function to execute.
        /// </param>
        public static void ItemAction<T>(this ISch_BasicContainer container, TObjectSet objectIdList, Func<T, bool> func) where T : class, ISch_BasicContainer
        {
            if (func == null)
            {
                throw new ArgumentNullException("func");
            }

            if (objectIdList == null)
            {
                objectIdList = new TObjectSet();
            }

            if (objectIdList.Count == 0)
            {
                foreach (var id in Enum.GetValues(typeof(TObjectId)).Cast<TObjectId>())
                {
                    objectIdList.Add(id);
                }
            }

            var iterator = container.SchIterator_Create();

            try
            {
                iterator.SetState_IterationDepth(2);
                iterator.AddFilter_ObjectSet(objectIdList);
                var schObject = iterator.FirstSchObject();

                while (schObject != null)
                {
                    var value = schObject as T;
                    var outcome = value != null && func(value);

                    if (outcome)
                    {
                        break;
                    }

                    schObject = iterator.NextSchObject();
                }
            }
            finally
            {
                container.SchIterator_Destroy(ref iterator);
            }
        }

        /// <summary>
        ///     Builds a list of SCH objects.
        /// </summary>
        /// <typeparam name="T">
        ///     The derived type of <see cref="ISch_BasicContainer" />.
        /// </typeparam>
        /// <param name="container">
        ///     Base <see cref="ISch_Lib" /> to build list from.
        /// </param>
        /// <param name="objectIdList">
        ///     Opened object types to look for.
        /// </param>
        /// <param name="func">
        ///     Optional filtering function.
        /// </param>
        public static List<T> GetList<T>(this ISch_Lib container, TObjectSet objectIdList, Func<T, bool> func = null) where T : class, ISch_BasicContainer
        {
            var accept = object.ReferenceEquals(null, func);
            var list = new List<T>();

            if (objectIdList == null)
            {
                objectIdList = new TObjectSet();
            }

            if (objectIdList.Count == 0)
            {
                foreach (var id in Enum.GetValues(typeof(TObjectId)).Cast<TObjectId>())
                {
                    objectIdList.Add(id);
                }
            }

            var iterator = container.SchLibIterator_Create();

            try
            {
                iterator.SetState_IterationDepth(2);
                iterator.AddFilter_ObjectSet(objectIdList);

                var schObject = iterator.FirstSchObject();

                while (schObject != null)
                {
                    var component = schObject as T;
                    if (component != null && (accept || func(component)))
                    {
                        list.Add(component);
                    }

                    schObject = iterator.NextSchObject();
                }
            }
            finally
            {
                container.SchIterator_Destroy(ref iterator);
            }

            return list;
        }
    }
}
