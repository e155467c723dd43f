/*
 * Keeps one entry per document, per host product, so results survive between checks.
 * CorrectionInformationCollection holds a list per host and creates it on first use. Each public
 * method takes a lock on the dictionary, so calls from different threads do not interleave.
 * Entries are matched by FullPath with ordinal string equality.
 */
using System.Collections.Generic;
using Quadalor_Common.Definitions;
using Quadalor_Common.Models.Services.Entities.Correction;

namespace Quadalor_Common.Models.Corrections
{
    /// <summary>
    /// What is kept of one document between checks: its dictionary, its results, and where its
    /// tables, formulas and pictures are.
    /// </summary>
    public class CorrectionInformationEntity
    {
        public string FullPath { get; set; }

        public HostProducts HostProduct { get; set; }

        public CorrectionDictionaryAbstract CorrectionDictionary { get; set; }

        /// <summary>
        /// Starts empty rather than null, so callers can add results at once.
        /// </summary>
        public List<CorrectionMistake> CorrectionMistakes { get; set; } = new List<CorrectionMistake>();

        public PictureFormulaCorrectionRequestEntity TableEntity { get; set; }

        public PictureFormulaCorrectionRequestEntity PictureFormulaEntity { get; set; }
    }

    /// <summary>
    /// The documents' entries, one list per host product.
    /// </summary>
    public class CorrectionInformationCollection
    {
        /// <summary>
        /// Also the lock object of every public method.
        /// </summary>
        private readonly Dictionary<HostProducts, List<CorrectionInformationEntity>> entities = new Dictionary<HostProducts, List<CorrectionInformationEntity>>();

        /// <summary>
        /// Creates and stores an empty list for a host not seen yet, so lookups never meet a
        /// missing key. It takes no lock itself and is only called inside one.
        /// </summary>
        private List<CorrectionInformationEntity> Get(HostProducts host)
        {
            if (!entities.TryGetValue(host, out var list))
            {
                list = new List<CorrectionInformationEntity>();
                entities[host] = list;
            }
            return list;
        }

        public CorrectionInformationEntity FindName(string fullPath, HostProducts host)
        {
            lock (entities)
            {
                // Returns null when no entry has this path.
                return Get(host).Find(x => x.FullPath == fullPath);
            }
        }

        public int IndexOf(CorrectionInformationEntity entity, HostProducts host)
        {
            lock (entities)
            {
                // Returns -1 when the entry is not in the host's list; the match is by reference.
                return Get(host).IndexOf(entity);
            }
        }

        /// <summary>
        /// Adds the entry, or puts it in place of the entry kept for the same document.
        /// </summary>
        public void Add(CorrectionInformationEntity entity, HostProducts host)
        {
            lock (entities)
            {
                List<CorrectionInformationEntity> list = Get(host);
                // Add keeps one entry per path: adding a second entry for "a.docx" replaces the
                // first in its slot instead of appending.
                int index = list.FindIndex(x => x.FullPath == entity.FullPath);
                if (index >= 0)
                {
                    list[index] = entity;
                }
                else
                {
                    list.Add(entity);
                }
            }
        }

        public void RemoveAt(int index, HostProducts host)
        {
            lock (entities)
            {
                // An index outside the list throws ArgumentOutOfRangeException; the index should
                // come from IndexOf for the same host.
                Get(host).RemoveAt(index);
            }
        }

        public void SetCorrectionInformation(int index, CorrectionInformationEntity entity, HostProducts host)
        {
            lock (entities)
            {
                // Replaces the slot without checking FullPath, and throws when the index is out of
                // range.
                Get(host)[index] = entity;
            }
        }
    }
}
