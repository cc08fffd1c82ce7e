/*
 * Contract for an editable puzzle mechanic: it sets, loads and saves its JsonArgs, responds to
 * pops and rotation, reacts to Shift, Ctrl and Page key actions, runs on editor insert, and fills
 * help entries.
 */
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mock.HelpView;

namespace MeldeFen.Match3.Code.Mechanic
{
	public interface IMechanic
	{
		void Toggle();
		void ShiftToggle();
		void Clear();
		void SetArgs(JsonArgs args);
		void LoadArgs(JsonArgs args);
		bool OnPop();
		int ContainerLevel();
		bool Rotate();
		string SaveThisMechanicArgsImplicitly();
		void OnShiftPlus();
		void OnShiftMinus();
		void OnCtrlPlus();
		void OnCtrlMinus();
		void OnPageUp();
		void OnPageDown();
		string MechanicKey { get; }
		void RunOnEditorInsert();
		void FillHelpListImpl(HelpData data);
	}
}
