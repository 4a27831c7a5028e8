/*
 * Pairs a CharacterProposal with one boolean so it can serve as node data in the proposal graphs
 * built by CharGraphHelper. Every ICharacterProposal member forwards to the wrapped proposal, and
 * ToString appends the flag.
 */
namespace EvroLia.DocumentObjects
{
    public class CharacterProposalWithGraphInfo : ICharacterProposal
    {
        #region variables

        /// <summary>
        /// Set from the overlap dictionary in the topology-based builder and set to false on the
        /// other creation paths in CharGraphHelper; public and writable, so it can change after
        /// construction.
        /// </summary>
        public bool HasNonSpaceParallel;
        /// <summary>
        /// Every member reads through this field, and the constructor does not check it, so it must
        /// be non-null before any member is called.
        /// </summary>
        public CharacterProposal CharacterProposal;

        #endregion

        #region constructor

        public CharacterProposalWithGraphInfo(CharacterProposal proposal, bool hasParallels)
        {
            CharacterProposal = proposal;
            HasNonSpaceParallel = hasParallels;
        }

        #endregion

        #region properties

        public bool Closes(char partner)
        {
            return CharacterProposal.Closes(partner);
        }

        public char Code
        {
            get
            {
                return CharacterProposal.Code;
            }
        }

        public CodeConfidence CodeConfidence
        {
            get
            {
                return CharacterProposal.CodeConfidence;
            }
        }

        public Source CodeSource
        {
            get
            {
                return CharacterProposal.CodeSource;
            }
        }

        public int GetClassifierConfidence()
        {
            return CharacterProposal.GetClassifierConfidence();
        }

        public Page GetCorrespondingPage()
        {
            return CharacterProposal.GetCorrespondingPage();
        }

        public int GetTotalConfidence()
        {
            return CharacterProposal.GetTotalConfidence();
        }

        public System.Globalization.UnicodeCategory GetUnicodeCategory()
        {
            return CharacterProposal.GetUnicodeCategory();
        }

        public bool IsDigit()
        {
            return CharacterProposal.IsDigit();
        }

        public bool IsDuplicate(CharacterProposal other)
        {
            return CharacterProposal.IsDuplicate(other);
        }

        public bool IsLetter()
        {
            return CharacterProposal.IsLetter();
        }

        public bool IsLetterOrDigit()
        {
            return CharacterProposal.IsLetterOrDigit();
        }

        public bool IsLower()
        {
            return CharacterProposal.IsLower();
        }

        /// <summary>
        /// Gives null when the proposal's Parent is not a Character, because of the as cast.
        /// </summary>
        public Character ParentCharacter
        {
            get
            {
                return CharacterProposal.Parent as Character;
            }
        }

        public bool IsSeparator()
        {
            return CharacterProposal.IsSeparator();
        }

        public bool IsSpace()
        {
            return CharacterProposal.IsSpace();
        }

        public bool IsTotalReject()
        {
            return CharacterProposal.IsTotalReject();
        }

        public bool IsUpper()
        {
            return CharacterProposal.IsUpper();
        }

        /// <summary>
        /// The output is the proposal's own text followed by " Parallels: True" or " Parallels:
        /// False".
        /// </summary>
        public override string ToString()
        {
            return CharacterProposal.ToString() + " Parallels: " + HasNonSpaceParallel.ToString();
        }

        #endregion
    }
}
