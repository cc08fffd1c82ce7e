/*
 * Undoable command that places or edits the token at a grid point from a JsonToken the caller
 * sets. Any name other than "EmptyToken" replaces the token with a new one built from the prefab
 * of that name. "EmptyToken" instead loads the args into the token already there. Undo uses the
 * snapshot of the earlier token to rebuild it, reset it to its old args, or remove a token that
 * did not exist before.
 */
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.M3EditorUI {
    public class InsertTokenCommand : M3Command {
        public JsonToken _lastJsonToken;
        public RectPoint _currentPoint;

        /// <summary>
        /// Snapshot taken before any change; with no token at the point it is null.
        /// </summary>
        public override void Execute() {
            var oldCopyToken = utils.GetTokenByPoint(_currentPoint);
            _prevTokenJson = oldCopyToken != null ? oldCopyToken.ToJson() : null;
            isNewToken = !_lastJsonToken.name.Equals("EmptyToken");
            if (isNewToken)
                utils.RemoveTokenByPoint(_currentPoint);
            if (_lastJsonToken.args != null)
                _lastJsonToken.args.ints.Remove("color");
            var tokenName = _lastJsonToken.name;
            var token = 
            isNewToken ?
                M3Core.Instance.AddByPoint(_currentPoint, M3Prefabs.Instance.GetTokenByName(tokenName), null, _lastJsonToken.args) :
                utils.GetTokenByPoint(_currentPoint);
            if (!isNewToken)
            {
                // If no token is present but the args carry a Crate mechanic, an EmptyToken is
                // added first so the args have a token to load into.
                if (token == null && _lastJsonToken.args != null && _lastJsonToken.args.mechArgs.ContainsKey("Crate"))
                {
                    token = M3Core.Instance.AddByPoint(_currentPoint, M3Prefabs.Instance.GetTokenByName("EmptyToken"), null, null);
                }
                token.LoadArgs(_lastJsonToken.args);
            }
            token.RunOnEditorInsert();

            token.OnVisualPositionChangedEvent(true, true, null);

            var tokenToUpdate = token as ICanUpdateTarget;
            if (tokenToUpdate != null)
                tokenToUpdate.UpdateTarget();

            utils.OnChange();
        }

        public override void Undo() {
            AbstractToken token = null;
            if (isNewToken) {
                utils.RemoveTokenByPoint(_currentPoint);
                if (_prevTokenJson != null)
                    token = M3Core.Instance.AddByPoint(
                        _currentPoint,
                        M3Prefabs.Instance.GetTokenByName(_prevTokenJson.name),
                        _prevTokenJson.GetColorObj(),
                        _prevTokenJson.args);
            }
            else if (_prevTokenJson == null) {
                utils.RemoveTokenByPoint(_currentPoint);
            }
            else {
                token = utils.GetTokenByPoint(_currentPoint);
                token.Clear();
                token.LoadArgs(_prevTokenJson.args);
            }
            var tokenToUpdate = token as ICanUpdateTarget;
            if (tokenToUpdate != null)
                tokenToUpdate.UpdateTarget();

            utils.OnChange();
        }

        public override void Redo() {
            Execute();
        }

        private bool isNewToken;//was token added or edited
        private JsonToken _prevTokenJson;
    }
}
