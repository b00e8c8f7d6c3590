using System.Collections.Generic;
using RalroRex.LocalStorage.DataObjects;

namespace RalroRex.Models.Lawyers
{
    public class LawyerModel
    {
        public LawyerModel(Lawyer lawyer)
        {
            Lawyer = lawyer;
        }

        public Lawyer Lawyer { get; }

        /// <summary>
        /// The star that marks the emergency contact.
        /// </summary>
        public string FavoriteIcon
        {
            get { return Lawyer.IsEmegencyContact ? "favoriteFull.png" : "favoriteEmpty.png"; }
        }
    }

    /// <summary>
    /// A headed group of the lawyer list.
    /// </summary>
    public class LawyerGroup : List<LawyerModel>
    {
        public LawyerGroup(string heading, IEnumerable<LawyerModel> lawyers) : base(lawyers)
        {
            Heading = heading;
        }

        public string Heading { get; }
    }
}
