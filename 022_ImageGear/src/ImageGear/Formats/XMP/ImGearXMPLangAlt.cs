using System.Collections.Generic;
using A;

namespace ImageGear.Formats.XMP
{
    /// <summary>
    /// This holds values in different languages.
    /// </summary>
    public class ImGearXMPLangAlt
    {
        /// <summary>
        /// Entries are kept in insertion order. Lookups take the first entry whose key matches, and
        /// a key may appear more than once when it comes from the internal constructor.
        /// </summary>
        private List<LangAltItem> m_List;

        /// <summary>
        /// Constructs an XMPLangAlt object.
        /// </summary>
        public ImGearXMPLangAlt()
        {
            m_List = new List<LangAltItem>();
        }

        /// <summary>
        /// The array must be non-null and every item must have non-null Text and Key. Each item is
        /// rebuilt, so its strings are copied.
        /// </summary>
        internal ImGearXMPLangAlt( LangAltItem[] values )
        {
            m_List = new List<LangAltItem>();
            for ( int i = 0; i < values.Length; i++ )
            {
                m_List.Add( new LangAltItem( values[ i ].Text, values[ i ].Key ) );
            }
        }

        /// <summary>
        /// Returns copies, so changing the returned array never alters this object.
        /// </summary>
        internal LangAltItem[] GetItems()
        {
            LangAltItem[] result = new LangAltItem[ m_List.Count ];
            for ( int i = 0; i < m_List.Count; i++ )
            {
                result[ i ] = new LangAltItem( m_List[ i ].Text, m_List[ i ].Key );
            }
            return result;
        }

        /// <summary>
        /// A linear search using ordinal, case-sensitive string equality. It returns null when no
        /// entry has the key.
        /// </summary>
        private string GetText( string key )
        {
            string result = null;
            for ( int i = 0; i < m_List.Count; i++ )
            {
                if ( m_List[ i ].Key == key )
                {
                    LangAltItem p = m_List[i];
                    result = p.Text;
                    break;
                }
            }

            return result;
        }
        /// <summary>
        /// Only the first entry with the key is removed. A null text stops after the removal, so
        /// setting null deletes the value. Otherwise the new entry is appended at the end, so an
        /// update moves the key last: [a, b] with a replaced becomes [b, a].
        /// </summary>
        private void SetText( string key, string text )
        {
            for ( int i = 0; i < m_List.Count; i++ )
            {
                LangAltItem p = m_List[i];
                if ( p.Key == key )
                {
                    m_List.RemoveAt( i );
                    break;
                }
            }
            if ( text != null )
            {
                m_List.Add( new LangAltItem( text, key ) );
            }
        }

        /// <summary>
        /// This property sets or retrieves the value for Default.
        /// </summary>
        public string Default
        {
            get
            {
                // Like every language property below, this reads null when the key is absent and
                // hands its argument straight to GetText and SetText.
                return GetText( global::A.MVC.B( 422 ) );
            }
            set
            {
                // Assigning null removes the entry for this key rather than storing a null text.
                SetText( global::A.MVC.B( 422 ), value );
            }
        }

        /// <summary>
        /// This property sets or retrieves the value for Afrikaans.
        /// </summary>
        public string Afrikaans
        {
            get
            {
                return GetText( global::A.MVC.B( 441 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 441 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Albanian.
        /// </summary>
        public string Albanian
        {
            get
            {
                return GetText( global::A.MVC.B( 446 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 446 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Arabic: United Arab Emirates.
        /// </summary>
        public string ArabicUnitedArabEmirates
        {
            get
            {
                return GetText( global::A.MVC.B( 451 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 451 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Arabic: Bahrain.
        /// </summary>
        public string ArabicBahrain
        {
            get
            {
                return GetText( global::A.MVC.B( 462 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 462 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Arabic: Algeria.
        /// </summary>
        public string ArabicAlgeria
        {
            get
            {
                return GetText( global::A.MVC.B( 473 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 473 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Arabic: Egypt.
        /// </summary>
        public string ArabicEgypt
        {
            get
            {
                return GetText( global::A.MVC.B( 484 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 484 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Arabic: Iraq.
        /// </summary>
        public string ArabicIraq
        {
            get
            {
                return GetText( global::A.MVC.B( 495 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 495 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Arabic: Jordan.
        /// </summary>
        public string ArabicJordan
        {
            get
            {
                return GetText( global::A.MVC.B( 506 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 506 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Arabic: Kuwait.
        /// </summary>
        public string ArabicKuwait
        {
            get
            {
                return GetText( global::A.MVC.B( 517 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 517 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Arabic: Lebanon.
        /// </summary>
        public string ArabicLebanon
        {
            get
            {
                return GetText( global::A.MVC.B( 528 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 528 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Arabic: Libya.
        /// </summary>
        public string ArabicLibya
        {
            get
            {
                return GetText( global::A.MVC.B( 539 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 539 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Arabic: Morocco.
        /// </summary>
        public string ArabicMorocco
        {
            get
            {
                return GetText( global::A.MVC.B( 550 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 550 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Arabic: Oman.
        /// </summary>
        public string ArabicOman
        {
            get
            {
                return GetText( global::A.MVC.B( 561 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 561 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Arabic: Qatar.
        /// </summary>
        public string ArabicQatar
        {
            get
            {
                return GetText( global::A.MVC.B( 572 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 572 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Arabic: Saudi Arabia.
        /// </summary>
        public string ArabicSaudiArabia
        {
            get
            {
                return GetText( global::A.MVC.B( 583 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 583 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Arabic: Syria.
        /// </summary>
        public string ArabicSyria
        {
            get
            {
                return GetText( global::A.MVC.B( 594 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 594 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Arabic: Tunisia.
        /// </summary>
        public string ArabicTunisia
        {
            get
            {
                return GetText( global::A.MVC.B( 605 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 605 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Arabic: Yemen.
        /// </summary>
        public string ArabicYemen
        {
            get
            {
                return GetText( global::A.MVC.B( 616 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 616 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Armenian.
        /// </summary>
        public string Armenian
        {
            get
            {
                return GetText( global::A.MVC.B( 627 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 627 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Azeri: Latin.
        /// </summary>
        public string AzeriLatin
        {
            get
            {
                return GetText( global::A.MVC.B( 632 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 632 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Azeri: Cyrillic.
        /// </summary>
        public string AzeriCyrillic
        {
            get
            {
                // This passes the same argument as AzeriLatin, so both properties share one entry,
                // and setting either replaces the value read by the other.
                return GetText( global::A.MVC.B( 632 ) );
            }
            set
            {
                // Setting null here also clears AzeriLatin, because both use the same key.
                SetText( global::A.MVC.B( 632 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Basque.
        /// </summary>
        public string Basque
        {
            get
            {
                return GetText( global::A.MVC.B( 643 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 643 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Belarusian.
        /// </summary>
        public string Belarusian
        {
            get
            {
                return GetText( global::A.MVC.B( 648 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 648 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Bulgarian.
        /// </summary>
        public string Bulgarian
        {
            get
            {
                return GetText( global::A.MVC.B( 653 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 653 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Catalan.
        /// </summary>
        public string Catalan
        {
            get
            {
                return GetText( global::A.MVC.B( 658 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 658 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Chinese: China.
        /// </summary>
        public string ChineseChina
        {
            get
            {
                return GetText( global::A.MVC.B( 663 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 663 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Chinese: Hong Kong SAR.
        /// </summary>
        public string ChineseHongKongSAR
        {
            get
            {
                return GetText( global::A.MVC.B( 674 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 674 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Chinese: Macao SAR.
        /// </summary>
        public string ChineseMacauSAR
        {
            get
            {
                return GetText( global::A.MVC.B( 685 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 685 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Chinese: Singapore.
        /// </summary>
        public string ChineseSingapore
        {
            get
            {
                return GetText( global::A.MVC.B( 696 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 696 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Chinese: Taiwan.
        /// </summary>
        public string ChineseTaiwan
        {
            get
            {
                return GetText( global::A.MVC.B( 707 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 707 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Croatian.
        /// </summary>
        public string Croatian
        {
            get
            {
                return GetText( global::A.MVC.B( 718 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 718 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Czech.
        /// </summary>
        public string Czech
        {
            get
            {
                return GetText( global::A.MVC.B( 723 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 723 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Danish.
        /// </summary>
        public string Danish
        {
            get
            {
                return GetText( global::A.MVC.B( 728 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 728 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Dutch: Netherlands.
        /// </summary>
        public string DutchNetherlands
        {
            get
            {
                return GetText( global::A.MVC.B( 733 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 733 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Dutch: Belgium.
        /// </summary>
        public string DutchBelgium
        {
            get
            {
                return GetText( global::A.MVC.B( 744 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 744 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for English: Australia.
        /// </summary>
        public string EnglishAustralia
        {
            get
            {
                return GetText( global::A.MVC.B( 755 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 755 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for English: Belize.
        /// </summary>
        public string EnglishBelize
        {
            get
            {
                return GetText( global::A.MVC.B( 766 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 766 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for English: Canada.
        /// </summary>
        public string EnglishCanada
        {
            get
            {
                return GetText( global::A.MVC.B( 777 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 777 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for English: Caribbean.
        /// </summary>
        public string EnglishCaribbean
        {
            get
            {
                return GetText( global::A.MVC.B( 788 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 788 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for English: Ireland.
        /// </summary>
        public string EnglishIreland
        {
            get
            {
                return GetText( global::A.MVC.B( 799 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 799 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for English: Jamaica.
        /// </summary>
        public string EnglishJamaica
        {
            get
            {
                return GetText( global::A.MVC.B( 810 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 810 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for English: New Zealand.
        /// </summary>
        public string EnglishNewZealand
        {
            get
            {
                return GetText( global::A.MVC.B( 821 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 821 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for English: Phillippines.
        /// </summary>
        public string EnglishPhillippines
        {
            get
            {
                return GetText( global::A.MVC.B( 832 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 832 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for English: South Africa.
        /// </summary>
        public string EnglishSouthAfrica
        {
            get
            {
                return GetText( global::A.MVC.B( 843 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 843 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for English: Trinidad.
        /// </summary>
        public string EnglishTrinidad
        {
            get
            {
                return GetText( global::A.MVC.B( 854 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 854 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for English: United Kingdom.
        /// </summary>
        public string EnglishUnitedKingdom
        {
            get
            {
                return GetText( global::A.MVC.B( 865 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 865 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for English: United States.
        /// </summary>
        public string EnglishUnitedStates
        {
            get
            {
                return GetText( global::A.MVC.B( 876 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 876 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Estonian.
        /// </summary>
        public string Estonian
        {
            get
            {
                return GetText( global::A.MVC.B( 887 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 887 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Farsi.
        /// </summary>
        public string Farsi
        {
            get
            {
                return GetText( global::A.MVC.B( 892 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 892 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Finnish.
        /// </summary>
        public string Finnish
        {
            get
            {
                return GetText( global::A.MVC.B( 897 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 897 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Faroese.
        /// </summary>
        public string Faroese
        {
            get
            {
                return GetText( global::A.MVC.B( 902 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 902 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for French: France.
        /// </summary>
        public string FrenchFrance
        {
            get
            {
                return GetText( global::A.MVC.B( 907 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 907 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for French: Belgium.
        /// </summary>
        public string FrenchBelgium
        {
            get
            {
                return GetText( global::A.MVC.B( 918 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 918 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for French: Canada.
        /// </summary>
        public string FrenchCanada
        {
            get
            {
                return GetText( global::A.MVC.B( 929 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 929 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for French: Luxembourg.
        /// </summary>
        public string FrenchLuxembourg
        {
            get
            {
                return GetText( global::A.MVC.B( 940 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 940 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for French: Switzerland.
        /// </summary>
        public string FrenchSwitzerland
        {
            get
            {
                return GetText( global::A.MVC.B( 951 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 951 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Gaelic: Ireland.
        /// </summary>
        public string GaelicIreland
        {
            get
            {
                return GetText( global::A.MVC.B( 962 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 962 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Gaelic: Scotland.
        /// </summary>
        public string GaelicScotland
        {
            get
            {
                return GetText( global::A.MVC.B( 973 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 973 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for German: Germany.
        /// </summary>
        public string GermanGermany
        {
            get
            {
                return GetText( global::A.MVC.B( 978 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 978 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for German: Austria.
        /// </summary>
        public string GermanAustria
        {
            get
            {
                return GetText( global::A.MVC.B( 989 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 989 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for German: Liechtenstein.
        /// </summary>
        public string GermanLiechtenstein
        {
            get
            {
                return GetText( global::A.MVC.B( 1000 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1000 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for German: Luxembourg.
        /// </summary>
        public string GermanLuxembourg
        {
            get
            {
                return GetText( global::A.MVC.B( 1011 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1011 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for German: Switzerland.
        /// </summary>
        public string GermanSwitzerland
        {
            get
            {
                return GetText( global::A.MVC.B( 1022 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1022 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Greek.
        /// </summary>
        public string Greek
        {
            get
            {
                return GetText( global::A.MVC.B( 1033 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1033 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Hebrew.
        /// </summary>
        public string Hebrew
        {
            get
            {
                return GetText( global::A.MVC.B( 1038 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1038 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Hindi.
        /// </summary>
        public string Hindi
        {
            get
            {
                return GetText( global::A.MVC.B( 1043 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1043 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Hungarian.
        /// </summary>
        public string Hungarian
        {
            get
            {
                return GetText( global::A.MVC.B( 1048 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1048 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Icelandic.
        /// </summary>
        public string Icelandic
        {
            get
            {
                return GetText( global::A.MVC.B( 1053 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1053 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Indonesian.
        /// </summary>
        public string Indonesian
        {
            get
            {
                return GetText( global::A.MVC.B( 1058 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1058 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Italian: Italy.
        /// </summary>
        public string ItalianItaly
        {
            get
            {
                return GetText( global::A.MVC.B( 1063 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1063 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Italian: Switzerland.
        /// </summary>
        public string ItalianSwitzerland
        {
            get
            {
                return GetText( global::A.MVC.B( 1074 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1074 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Japanese.
        /// </summary>
        public string Japanese
        {
            get
            {
                return GetText( global::A.MVC.B( 1085 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1085 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Korean.
        /// </summary>
        public string Korean
        {
            get
            {
                return GetText( global::A.MVC.B( 1090 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1090 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Latvian.
        /// </summary>
        public string Latvian
        {
            get
            {
                return GetText( global::A.MVC.B( 1095 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1095 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Lithuanian.
        /// </summary>
        public string Lithuanian
        {
            get
            {
                return GetText( global::A.MVC.B( 1100 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1100 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Macedonian: the Former Yugoslav Republic of Macedonia.
        /// </summary>
        public string MacedonianFYROM
        {
            get
            {
                return GetText( global::A.MVC.B( 1105 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1105 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Malay: Malaysia.
        /// </summary>
        public string MalayMalaysia
        {
            get
            {
                return GetText( global::A.MVC.B( 1110 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1110 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Malay: Brunei Darussalam.
        /// </summary>
        public string MalayBrunei
        {
            get
            {
                return GetText( global::A.MVC.B( 1121 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1121 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Maltese.
        /// </summary>
        public string Maltese
        {
            get
            {
                return GetText( global::A.MVC.B( 1132 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1132 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Marathi.
        /// </summary>
        public string Marathi
        {
            get
            {
                return GetText( global::A.MVC.B( 1137 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1137 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Norwegian: Bokml.
        /// </summary>
        public string NorwegianBokml
        {
            get
            {
                return GetText( global::A.MVC.B( 1142 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1142 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Norwegian: Nynorsk.
        /// </summary>
        public string NorwegianNynorsk
        {
            get
            {
                // This passes the same argument as NorwegianBokml, so both properties read and
                // write a single shared entry.
                return GetText( global::A.MVC.B( 1142 ) );
            }
            set
            {
                // Setting or clearing this value changes NorwegianBokml as well.
                SetText( global::A.MVC.B( 1142 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Polish.
        /// </summary>
        public string Polish
        {
            get
            {
                return GetText( global::A.MVC.B( 1153 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1153 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Portuguese: Portugal.
        /// </summary>
        public string PortuguesePortugal
        {
            get
            {
                return GetText( global::A.MVC.B( 1158 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1158 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Portuguese: Brazil.
        /// </summary>
        public string PortugueseBrazil
        {
            get
            {
                return GetText( global::A.MVC.B( 1169 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1169 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Raeto-Romance.
        /// </summary>
        public string RaetoRomance
        {
            get
            {
                return GetText( global::A.MVC.B( 1180 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1180 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Romanian: Romania.
        /// </summary>
        public string RomanianRomania
        {
            get
            {
                return GetText( global::A.MVC.B( 1185 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1185 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Romanian: Republic of Moldova.
        /// </summary>
        public string RomanianMoldova
        {
            get
            {
                return GetText( global::A.MVC.B( 1190 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1190 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Russian.
        /// </summary>
        public string Russian
        {
            get
            {
                return GetText( global::A.MVC.B( 1201 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1201 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Russian: Republic of Moldova.
        /// </summary>
        public string RussianMoldova
        {
            get
            {
                return GetText( global::A.MVC.B( 1206 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1206 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Sanskrit.
        /// </summary>
        public string Sanskrit
        {
            get
            {
                return GetText( global::A.MVC.B( 1217 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1217 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Serbian: Cyrillic.
        /// </summary>
        public string SerbianCyrillic
        {
            get
            {
                return GetText( global::A.MVC.B( 1222 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1222 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Serbian: Latin.
        /// </summary>
        public string SerbianLatin
        {
            get
            {
                // This passes the same argument as SerbianCyrillic, so the two properties cannot
                // hold different texts.
                return GetText( global::A.MVC.B( 1222 ) );
            }
            set
            {
                // Setting or clearing this value changes SerbianCyrillic as well.
                SetText( global::A.MVC.B( 1222 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Setsuana.
        /// </summary>
        public string Setsuana
        {
            get
            {
                return GetText( global::A.MVC.B( 1233 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1233 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Slovenian.
        /// </summary>
        public string Slovenian
        {
            get
            {
                return GetText( global::A.MVC.B( 1238 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1238 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Slovak.
        /// </summary>
        public string Slovak
        {
            get
            {
                return GetText( global::A.MVC.B( 1243 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1243 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Sorbian.
        /// </summary>
        public string Sorbian
        {
            get
            {
                return GetText( global::A.MVC.B( 1248 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1248 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: Spain.
        /// </summary>
        public string SpanishSpain
        {
            get
            {
                return GetText( global::A.MVC.B( 1253 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1253 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: Argentina.
        /// </summary>
        public string SpanishArgentina
        {
            get
            {
                return GetText( global::A.MVC.B( 1264 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1264 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: Bolivia.
        /// </summary>
        public string SpanishBolivia
        {
            get
            {
                return GetText( global::A.MVC.B( 1275 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1275 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: Chile.
        /// </summary>
        public string SpanishChile
        {
            get
            {
                return GetText( global::A.MVC.B( 1286 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1286 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: Colombia.
        /// </summary>
        public string SpanishColombia
        {
            get
            {
                return GetText( global::A.MVC.B( 1297 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1297 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: Costa Rica.
        /// </summary>
        public string SpanishCosta
        {
            get
            {
                return GetText( global::A.MVC.B( 1308 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1308 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: Dominican Republic.
        /// </summary>
        public string SpanishDominican
        {
            get
            {
                return GetText( global::A.MVC.B( 1329 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1329 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: Ecuador.
        /// </summary>
        public string SpanishEcuador
        {
            get
            {
                return GetText( global::A.MVC.B( 1358 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1358 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: Guatemala.
        /// </summary>
        public string SpanishGuatemala
        {
            get
            {
                return GetText( global::A.MVC.B( 1369 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1369 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: Honduras.
        /// </summary>
        public string SpanishHonduras
        {
            get
            {
                return GetText( global::A.MVC.B( 1380 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1380 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: Mexico.
        /// </summary>
        public string SpanishMexico
        {
            get
            {
                return GetText( global::A.MVC.B( 1391 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1391 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: Nicaragua.
        /// </summary>
        public string SpanishNicaragua
        {
            get
            {
                return GetText( global::A.MVC.B( 1402 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1402 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: Panama.
        /// </summary>
        public string SpanishPanama
        {
            get
            {
                return GetText( global::A.MVC.B( 1413 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1413 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: Peru.
        /// </summary>
        public string SpanishPeru
        {
            get
            {
                return GetText( global::A.MVC.B( 1424 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1424 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: Puerto Rico.
        /// </summary>
        public string SpanishPuertoRico
        {
            get
            {
                return GetText( global::A.MVC.B( 1435 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1435 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: Paraguay.
        /// </summary>
        public string SpanishParaguay
        {
            get
            {
                return GetText( global::A.MVC.B( 1446 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1446 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: El Salvador.
        /// </summary>
        public string SpanishElSalvador
        {
            get
            {
                return GetText( global::A.MVC.B( 1457 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1457 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: Uruguay.
        /// </summary>
        public string SpanishUruguay
        {
            get
            {
                return GetText( global::A.MVC.B( 1468 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1468 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Spanish: Venezuela.
        /// </summary>
        public string SpanishVenezuela
        {
            get
            {
                return GetText( global::A.MVC.B( 1479 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1479 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Southern Sotho.
        /// </summary>
        public string SouthernSotho
        {
            get
            {
                return GetText( global::A.MVC.B( 1490 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1490 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Swahili.
        /// </summary>
        public string Swahili
        {
            get
            {
                return GetText( global::A.MVC.B( 1495 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1495 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Swedish: Sweden.
        /// </summary>
        public string SwedishSweden
        {
            get
            {
                return GetText( global::A.MVC.B( 1500 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1500 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Swedish: Finland.
        /// </summary>
        public string SwedishFinland
        {
            get
            {
                return GetText( global::A.MVC.B( 1511 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1511 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Tamil.
        /// </summary>
        public string Tamil
        {
            get
            {
                return GetText( global::A.MVC.B( 1522 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1522 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Tatar.
        /// </summary>
        public string Tatar
        {
            get
            {
                return GetText( global::A.MVC.B( 1527 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1527 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Thai.
        /// </summary>
        public string Thai
        {
            get
            {
                return GetText( global::A.MVC.B( 1532 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1532 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Turkish.
        /// </summary>
        public string Turkish
        {
            get
            {
                return GetText( global::A.MVC.B( 1537 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1537 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Tsonga.
        /// </summary>
        public string Tsonga
        {
            get
            {
                return GetText( global::A.MVC.B( 1542 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1542 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Ukrainian.
        /// </summary>
        public string Ukrainian
        {
            get
            {
                return GetText( global::A.MVC.B( 1547 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1547 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Urdu.
        /// </summary>
        public string Urdu
        {
            get
            {
                return GetText( global::A.MVC.B( 1552 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1552 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Uzbek: Cyrillic.
        /// </summary>
        public string UzbekCyrillic
        {
            get
            {
                return GetText( global::A.MVC.B( 1557 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1557 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Uzbek: Latin.
        /// </summary>
        public string UzbekLatin
        {
            get
            {
                // This passes the same argument as UzbekCyrillic, so the two properties share one
                // entry.
                return GetText( global::A.MVC.B( 1557 ) );
            }
            set
            {
                // Setting or clearing this value changes UzbekCyrillic as well.
                SetText( global::A.MVC.B( 1557 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Vietnamese.
        /// </summary>
        public string Vietnamese
        {
            get
            {
                return GetText( global::A.MVC.B( 1568 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1568 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Xhosa.
        /// </summary>
        public string Xhosa
        {
            get
            {
                return GetText( global::A.MVC.B( 1573 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1573 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Yiddish.
        /// </summary>
        public string Yiddish
        {
            get
            {
                return GetText( global::A.MVC.B( 1578 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1578 ), value );
            }
        }
        /// <summary>
        /// This property sets or retrieves the value for Zulu.
        /// </summary>
        public string Zulu
        {
            get
            {
                return GetText( global::A.MVC.B( 1583 ) );
            }
            set
            {
                SetText( global::A.MVC.B( 1583 ), value );
            }
        }
    }
}
