/*
 * Pairs a question with its answer for binding. Each setter stores the text and raises
 * NotifyPropertyChanged with the matching property name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using VelveNix.Library.Helper;

namespace VelveNix.Model
{
    public class FAQ : PropertyChangeBase
    {
        private string _question;
        public string Question
        {
            get
            {
                return _question;
            }
            set
            {
                _question = value;
                NotifyPropertyChanged("Question");
            }
        }

        private string _answer;
        public string Answer
        {
            get
            {
                return _answer;
            }
            set
            {
                _answer = value;
                NotifyPropertyChanged("Answer");
            }
        }
    }
}
