/*
 * A combo box that is bound to one provider value, where each entry pairs a numeric key with
 * display text. Choosing an entry writes its key to the provider and raises ValueChange.
 * updateValue selects the entry whose key matches the provider value and raises UnknownValue when
 * no entry matches. Entries are added through addItem, or are generated by FillSelectionItems,
 * which asks the provider for item names. The tooltip shows the provider's description and name,
 * plus the display text of the default value. DataProviderName and DataName must be set before
 * FillSelectionItems for generated entries to appear.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DalroFen.component.data.provider;
using DalroFen.component.data.util;

namespace DalroFen.component.data {
    /// <summary>
    /// 選択可能リストが設定可能なWindows標準のコンボボックス。
    /// </summary>
    public class DataSelectionBox : ComboBox, IDataComponent {
        public event EventHandler ValueChange;
        /// <summary>
        /// Owns the provider name, data name and visibility state that the properties below forward
        /// to.
        /// </summary>
        private DataComponentHandler<DataSelectionBox> dataHandler;

        /// <summary>
        /// 選択アイテムを保持するクラスです。
        /// </summary>
        private class SelectionItem {
            /// <summary>
            /// 選択した時の値
            /// </summary>
            public long key;
            /// <summary>
            /// コンボボックスに表示されるテキスト
            /// </summary>
            public string text;

            /// <summary>
            /// ComboBox shows an item's ToString result, so the entry displays its text, not its
            /// key.
            /// </summary>
            public override string ToString () { return text; }
        }

        public string AlternameResourceName {
            get;
            set;
        }

        #region Constructor
        /// <summary>
        /// デフォルトコンストラクタ+イベントハンドラ組み込み
        /// </summary>
        public DataSelectionBox () {
            //デフォルトコンストラクタ
            if (VALLATECControlManager.RESOURCES != null)
                Resources.MergedDictionaries.Add (VALLATECControlManager.RESOURCES);

            // Every selection change goes to the provider unless setValue is in progress, and
            // ValueChange is raised in both cases.
            SelectionChanged += OnSelectionChanged;

            addTooltipElement (this);
            dataHandler = new DataComponentHandler<DataSelectionBox> (this);
        }
        #endregion

        #region Property

        /// <summary>
        /// 現在のデータプロバイダを取得します。
        /// </summary>
        /// <value>現在のデータプロバイダ</value>
        public IDataProvider DataProvider {
            get { return dataHandler.DataProvider; }
        }


        /// <summary>
        /// 現在のデータプロバイダの名前を取得/設定します。
        /// </summary>
        public String DataProviderName {
            get { return dataHandler.DataProviderName; }
            set { dataHandler.DataProviderName = value; }
        }

        /// <summary>
        /// このセレクタで使用するデータ名を取得/設定します。
        /// </summary>
        /// <value>データ名</value>
        /// @see DalroFen.data.DataProviderManager
        public String DataName {
            get { return dataHandler.DataName; }
            set { dataHandler.DataName = value; }
        }

        #endregion

        #region VisibilityChange
        public String VisibilityCondition {
            get { return dataHandler.VisibilityCondition; }
            set { dataHandler.VisibilityCondition = value; }
        }

        public UIElement VisibilityElement {
            get { return dataHandler.VisibilityElement; }
            set { dataHandler.VisibilityElement = value; }
        }

        #endregion

        #region TooltipElement
        public void addTooltipElement (FrameworkElement element) {
            // Gives the element a non-null placeholder tooltip so WPF raises ToolTipOpening; the
            // handler then replaces it with the real tooltip.
            element.ToolTip = " ";
            element.ToolTipOpening += OnToolTipOpening;
        }
        private void OnToolTipOpening (object sender, EventArgs e) {
            IDataProvider dataProvider = dataHandler.DataProvider;
            if (!String.IsNullOrEmpty (DataName) && dataProvider != null) {
                try {
                    // The default value is looked up under DataName, while the description and
                    // name below use the alternate resource name when one is set.
                    long valueDefault = dataProvider.getDefaultValue (DataName);
                    string value = "";

                    // Finds the entry whose key equals the default; if none matches, the default
                    // line shows no text.
                    foreach (SelectionItem item in this.Items) {
                        if (item.key == valueDefault) {
                            value = item.text;
                            break;
                        }
                    }

                    String resourcename = dataHandler.DataName;
                    if (!String.IsNullOrEmpty (AlternameResourceName)) {
                        resourcename = AlternameResourceName;
                    }
                    String description = dataProvider.getDescription (resourcename);
                    String name = dataProvider.getName (resourcename);
                    String valuestr = VALLATECControlManager.getText ("TOOLTIP_DEFAULT") + " " + value;

                    if (String.IsNullOrEmpty (description))
                        description = VALLATECControlManager.getText ("TOOLTIP_MISSING");
                    ((FrameworkElement)sender).ToolTip = DalroFen.util.UITool.createTooltip (description,
                                                                                                name, valuestr, 220);
                } catch (Exception exp) {
                    // The fallback builds the tooltip from the description and name only, leaving
                    // out the default value line.
                    String resourcename = dataHandler.DataName;
                    if (!String.IsNullOrEmpty (AlternameResourceName)) {
                        resourcename = AlternameResourceName;
                    }
                    String description = dataProvider.getDescription (resourcename);
                    if (String.IsNullOrEmpty (description))
                        description = VALLATECControlManager.getText ("TOOLTIP_MISSING");
                    ((FrameworkElement)sender).ToolTip = DalroFen.util.UITool.createTooltip (description,
                                                                                                dataProvider.getName (resourcename), "",
                                                                                                220);
                }
            }
        }
        #endregion

        #region IDataComponent

        public void updateValue() {
            if (!String.IsNullOrEmpty (DataName) && dataHandler.DataProvider != null) {
                // The provider value is cast to int and then matched against the entry keys by
                // setValue.
                setValue ((int)dataHandler.DataProvider.getValue (DataName));
            }
        }

        public void updateVisibility() {
            setVisible (dataHandler.getVisibilityConditionResult());
        }
        #endregion

        private void OnValueChange (object sender, EventArgs e) {
            if (!String.IsNullOrEmpty (DataName) && dataHandler.DataProvider != null) {
                dataHandler.DataProvider.setValue (DataName, getValue ());
            }
            // The same provider write and event are performed by OnSelectionChanged, which is the
            // handler attached in the constructor.
            fireValueChange();
        }
		public void fireValueChange() {
			if (ValueChange != null)
				ValueChange (this, new EventArgs());
		}



        #region IDataComponent

        public void setVisible (bool visible) {
            dataHandler.setVisible (visible);
        }
        #endregion

        /// <summary>
        /// 現在のセレクタに設定されている値を返します。
        /// </summary>
        /// <returns>現在設定されている値</returns>
        public int getValue () {
            // Returns 0 when nothing is selected, which cannot be told apart from an entry whose
            // key is 0.
            if (this.SelectedItem is SelectionItem) {
                return (int)((SelectionItem)this.SelectedItem).key;
            } else {
                return 0;
            }
		}
		/// <summary>
        /// セレクタに指定された値を設定します。
        /// 指定された値がセレクタにないものだった場合、イベントが発生して、
        /// アプリケーション側で設定値の確認やそれに合わせたセレクタの更新が行えます。
        /// </summary>
        /// <param name="value">設定する値</param>
        public void setValue (int value) {
            // The flag stops OnSelectionChanged from writing a value that came from the provider
            // back into it. ValueChange is still raised when the selection changes.
            noevent = true;
            bool found = false;
            for (int i = 0; i < this.Items.Count; i++) {
                if (((SelectionItem)this.Items[i]).key == value) {
                    this.SelectedIndex = i;
                    found = true;
                    break;
                }
            }
            noevent = false;

            // When no key matches, the current selection stays as it was. Handlers get the value,
            // and this method does not read Handeled afterwards.
            if (!found && UnknownValue != null) {
                UnknownValueEvent eventargs = new UnknownValueEvent();
                eventargs.Value = value;
                eventargs.Handeled = false;
                UnknownValue (this, eventargs);
            }
		}
        private bool noevent = false;
		public String fillSelectionItems;
		/// <summary>
		/// Format "name" asks for names of ids 0, 1, 2 and so on, stopping at the first id above 0
		/// with no name. Format "name:1,3-5" adds ids 1, 3, 4 and 5, where ranges are inclusive.
		/// "AUTO" uses DataName as the base. New entries are appended to existing ones, and nothing
		/// happens in the designer.
		/// </summary>
		public String FillSelectionItems {
			get { return fillSelectionItems; }
			set {
				fillSelectionItems = value;
				if (!String.IsNullOrEmpty (value) &&
					!DalroFen.util.UITool.isInDesigner (this)) {
					String basename = value;
					if ((value.ToUpper()) == "AUTO" && !String.IsNullOrEmpty(DataName)) {
						basename = DataName;
					}
					if (basename.Contains (":")) {
						//表示されるアイテムを決定する
						String[] items = basename.Split (new char[] {':'});
						// More than one colon throws; an empty or non-numeric id makes
						// Convert.ToInt32 throw as well.
						if (items.Length != 2) {
							throw new Exception ("Unknown format: " + basename);
						}
						basename = items[0];
						if ((value.ToUpper()) == "AUTO" && !String.IsNullOrEmpty(DataName)) {
							basename = DataName;
						}
						String[] itemlists = items[1].Split (new char[] {','});
						foreach (String cur in itemlists) {
							if (cur.Contains ("-")) {
								String[] numbers = cur.Split (new char[] {'-'});
								if (numbers.Length != 2) {
									throw new Exception ("Unknown format: " + cur);
								}
								for (int number = Convert.ToInt32(numbers[0]); number <= Convert.ToInt32(numbers[1]); number++) {
									addSelectionItem (basename, Convert.ToInt32 (number));
								}
							} else {
								addSelectionItem (basename, Convert.ToInt32(cur));
							}
						}

					} else {
						int count = 0;
						// The result for id 0 is ignored, so a missing id 0 does not stop probing
						// from id 1.
						addSelectionItem (basename, count);
						count++;
						while (addSelectionItem (basename, count)) {
							count++;
						}
					}
				}
			}
		}

		private bool addSelectionItem (String basename, int itemid) {
			if (!DalroFen.util.UITool.isInDesigner (this)) {
				String itemName = "";
				try {
					// Any provider failure, such as a provider that is not set yet, is swallowed
					// and leaves the name empty, so no entry is added.
					itemName = dataHandler.DataProvider.getItemName (basename, itemid);
				} catch {
					//Designer上ではDataProviderが設定されていないため、
					//ここでExceptionが発生するが、何もしない。
				}
				if (!String.IsNullOrEmpty (itemName)) {
					addItem (itemid, itemName);
					return true;
				}
			}
			return false;
		}

		/// <summary>
        /// セレクタに登録されている選択アイテムをクリアします。
        /// </summary>
        public void clearItems () {
            Items.Clear ();
        }
        /// <summary>
        /// セレクタに、数値とテキストを選択肢として追加します。
        /// </summary>
        /// <param name="key">選択したときのセレクタの値</param>
        /// <param name="text">選択肢のテキスト</param>
        public void addItem (long key, String text) {
            SelectionItem item = new SelectionItem();
            item.key = key;
            item.text = text;
            this.Items.Add (item);
        }
        public int getItemCount () {
            return this.Items.Count;
        }
        /// <summary>
        /// 選択アイテムが選ばれたら、DataProviderに通知するハンドラです。
        /// </summary>
        private void OnSelectionChanged (object sender, EventArgs e) {
            // Writes the selected key, or 0 if nothing is selected.
            if (DataProvider != null && !String.IsNullOrEmpty (DataName) && !noevent) {
                DataProvider.setValue (DataName, getValue());
            }
			fireValueChange();
		}


		public event EventHandler<UnknownValueEvent> UnknownValue;
		public class UnknownValueEvent : EventArgs {
			public long Value {
				get;
				internal set;
			}

			public bool Handeled {
				get;
				set;
			}
		}
	}
}
