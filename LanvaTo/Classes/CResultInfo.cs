/*
 * Two observable collections for binding, one of CAnswerResultInfo items and one of CAnswerInfo
 * items, each carrying three extra properties: a current index, a score increment and the quiz
 * they belong to. Adding or removing items reaches bindings through the inherited
 * CollectionChanged. The extra properties raise PropertyChanged through a private Notify helper,
 * and only when a setter receives a different value.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace LanvaTo.Classes
{
    public class CAnswerResultCollection : ObservableCollection<CAnswerResultInfo>, INotifyPropertyChanged
    {
        /// <summary>
        /// Because the class lists INotifyPropertyChanged again, interface subscribers are mapped
        /// to this event, which is raised only for nCurIndex, nAddScore and quizInfo.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Starts at 1, as does nAddScore; assigning the value already held raises nothing.
        /// </summary>
        private int _nCurIndex = 1;
        public int nCurIndex
        {
            get
            {
                return _nCurIndex;
            }
            set
            {
                if (value != _nCurIndex)
                {
                    _nCurIndex = value;
                    Notify("nCurIndex");
                }
            }
        }

        private int _nAddScore = 1;
        public int nAddScore
        {
            get
            {
                return _nAddScore;
            }
            set
            {
                if (value != _nAddScore)
                {
                    _nAddScore = value;
                    Notify("nAddScore");
                }
            }
        }

        private CQuizInfo _quizInfo;
        public CQuizInfo quizInfo
        {
            get
            {
                return _quizInfo;
            }
            set
            {
                // Compared with !=, so unless CQuizInfo overloads that operator, a notification is
                // raised only when a different instance is assigned.
                if (value != _quizInfo)
                {
                    _quizInfo = value;
                    Notify("quizInfo");
                }
            }
        }
    }

    /// <summary>
    /// Same shape as CAnswerResultCollection, with the same defaults and notification rules, but
    /// holding CAnswerInfo items.
    /// </summary>
    public class CAnswerCollection : ObservableCollection<CAnswerInfo>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private int _nCurIndex = 1;
        public int nCurIndex
        {
            get
            {
                return _nCurIndex;
            }
            set
            {
                if (value != _nCurIndex)
                {
                    _nCurIndex = value;
                    Notify("nCurIndex");
                }
            }
        }

        private int _nAddScore = 1;
        public int nAddScore
        {
            get
            {
                return _nAddScore;
            }
            set
            {
                if (value != _nAddScore)
                {
                    _nAddScore = value;
                    Notify("nAddScore");
                }
            }
        }

        private CQuizInfo _quizInfo;
        public CQuizInfo quizInfo
        {
            get
            {
                return _quizInfo;
            }
            set
            {
                if (value != _quizInfo)
                {
                    _quizInfo = value;
                    Notify("quizInfo");
                }
            }
        }
    }
}
