/*
 * Holds three values behind the combo box: whether it is open, which item is selected (0 to 2) and
 * which item the mouse is over (0 to 2). It turns them into images for the button and the list.
 * Setters clamp the indexes, and each change raises PropertyChanged for the derived properties
 * that depend on it, so bound views read them again. Opening or closing resets the hover index,
 * and choosing an item closes the list. The button image comes from a table keyed by the open flag
 * and the selection, and the list image from a nested dictionary keyed by selection, then hover.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace InitializationTool.src.page.usercontrol
{
    public class EULAComboBoxViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Backing field for IsToggleButtonSelected; assigning it directly skips the hover reset
        /// and the notifications that the setter does.
        /// </summary>
        public bool isToggleButtonSelected;

        public bool IsToggleButtonSelected
        {
            set
            {
                // Equal values return early, so nothing is reset or raised when the state does not
                // change.
                if (isToggleButtonSelected == value) return;
                isToggleButtonSelected = value;
                // Opening or closing clears any earlier hover; this raises ListBackground through
                // MouseOverItem's setter.
                MouseOverItem = 0;
                RaisePropertyChanged("ListVisibility");
                RaisePropertyChanged("ToggleButtonBackground");
                
            }
            get
            {
                return isToggleButtonSelected;
            }
        }

        private int itemSelection;

        public int ItemSelection
        {
            set
            {
                // The equality check runs before clamping, so a value such as 5 is stored and then
                // clamped to 2.
                if (itemSelection == value) return;
                itemSelection = value;

                if (itemSelection < 0)
                    itemSelection = 0;
                if (itemSelection > 2)
                    itemSelection = 2;

                // Choosing an item closes the list; if the list was open, this also raises
                // ListVisibility and ToggleButtonBackground.
                IsToggleButtonSelected = false;
                RaisePropertyChanged("Selection");
                RaisePropertyChanged("ListBackground");

            }
            get
            {
                return itemSelection;
            }
        }

        /// <summary>
        /// One row of the button-image table: the open flag and selection in Cond pick its
        /// Background.
        /// </summary>
        public class State
        {
            public class Condition
            {
                public bool IsSelected;
                public int Selection;
                    
            }
            public Condition Cond { get; set; }
            public BitmapImage Background { get; set; }
            
        }

        /// <summary>
        /// Six rows, one for each open flag with selection 0 to 2; when the list is open, all three
        /// selections use the same image.
        /// </summary>
        List<State> state_map = new List<State>
        {
            new State {
                Cond = new State.Condition { IsSelected = false, Selection = 0},
                Background = new BitmapImage(new Uri("pack://application:,,,/image/EULAComboBox/EULA_PD1.png"))
            },
            new State {
                Cond = new State.Condition { IsSelected = false, Selection = 1},
                Background = new BitmapImage(new Uri("pack://application:,,,/image/EULAComboBox/EULA_PD5.png"))
            },
            new State {
                Cond = new State.Condition { IsSelected = false, Selection = 2},
                Background = new BitmapImage(new Uri("pack://application:,,,/image/EULAComboBox/EULA_PD6.png"))
            },
            new State {
                Cond = new State.Condition { IsSelected = true, Selection = 0},
                Background = new BitmapImage(new Uri("pack://application:,,,/image/EULAComboBox/EULA_PD2.png"))
            },
            new State {
                Cond = new State.Condition { IsSelected = true, Selection = 1},
                Background = new BitmapImage(new Uri("pack://application:,,,/image/EULAComboBox/EULA_PD2.png"))
            },
            new State {
                Cond = new State.Condition { IsSelected = true, Selection = 2},
                Background = new BitmapImage(new Uri("pack://application:,,,/image/EULAComboBox/EULA_PD2.png"))
            }
        };


        public ImageBrush ToggleButtonBackground
        {
            get
            {
                // Example: closed with selection 1 matches the second row and gives EULA_PD5.png.
                var image = from x in state_map where
                            x.Cond.IsSelected == IsToggleButtonSelected &&
                            x.Cond.Selection == ItemSelection
                            select x.Background;
                // ElementAt(0) takes the single match; the table has a row for every pair the
                // clamped setters allow, so a row is found.
                return new ImageBrush { ImageSource = image.ElementAt<BitmapImage>(0) };
            }
        }

        public Visibility ListVisibility
        {
            get
            {
                // Hidden rather than Collapsed, so the list keeps its layout space while closed.
                if (IsToggleButtonSelected)
                    return Visibility.Visible;

                return Visibility.Hidden;
            }
        }

        public bool IsItem1Selected
        {
            get
            {
                return ItemSelection == 1;
            }
        }
        
        public bool IsItem2Selected
        {
            get
            {
                return ItemSelection == 2;
            }
        }

        private int mouseOverItem;

        public int MouseOverItem
        {
            get
            {
                return mouseOverItem;
            }
            set
            {
                // Unlike ItemSelection, there is no equality check, so every assignment raises
                // ListBackground, even an unchanged one.
                mouseOverItem = value;

                if (mouseOverItem < 0)
                    mouseOverItem = 0;
                if (mouseOverItem > 2)
                    mouseOverItem = 2;

                RaisePropertyChanged("ListBackground");
            }
        }



        /// <summary>
        /// The outer key is ItemSelection and the inner key is MouseOverItem; both setters clamp to
        /// 0 to 2, which matches the keys here.
        /// </summary>
        Dictionary<int, Dictionary<int, BitmapImage>> list_background = new Dictionary<int, Dictionary<int, BitmapImage>>
        {
            {0, new Dictionary<int, BitmapImage>()
                {
                    { 0, new BitmapImage(new Uri("pack://application:,,,/image/EULAComboBox/EULA_PD13.png"))},
                    { 1, new BitmapImage(new Uri("pack://application:,,,/image/EULAComboBox/EULA_PD13_1.png"))},
                    { 2, new BitmapImage(new Uri("pack://application:,,,/image/EULAComboBox/EULA_PD13_2.png"))},
                }
            },
            {1, new Dictionary<int, BitmapImage>()
                {
                    { 0, new BitmapImage(new Uri("pack://application:,,,/image/EULAComboBox/EULA_PD9.png"))},
                    { 1, new BitmapImage(new Uri("pack://application:,,,/image/EULAComboBox/EULA_PD9.png"))},
                    { 2, new BitmapImage(new Uri("pack://application:,,,/image/EULAComboBox/EULA_PD9_1.png"))},
                }
            },
            {2, new Dictionary<int, BitmapImage>()
                {
                    { 0, new BitmapImage(new Uri("pack://application:,,,/image/EULAComboBox/EULA_PD10.png"))},
                    { 1, new BitmapImage(new Uri("pack://application:,,,/image/EULAComboBox/EULA_PD10_1.png"))},
                    { 2, new BitmapImage(new Uri("pack://application:,,,/image/EULAComboBox/EULA_PD10.png"))},
                }
            },
        };

        public ImageBrush ListBackground
        {
            get
            {
                ImageBrush result = new ImageBrush();
                try
                {
                    // Example: selection 2 with the mouse over item 1 gives EULA_PD10_1.png.
                    result.ImageSource = list_background[ItemSelection][MouseOverItem];
                }
                catch
                {
                    // Any failed lookup falls back to the image for no selection and no hover.
                    result.ImageSource = list_background[0][0];
                }

                result.Stretch = Stretch.UniformToFill;

                return result;
            }
        }

        /// <summary>
        /// Both values equal the field defaults, so these setters return at their equality checks
        /// and raise nothing.
        /// </summary>
        public EULAComboBoxViewModel()
        {
            IsToggleButtonSelected = false;
            ItemSelection = 0;
        }
    }
}
