/*
 * Undoable command that removes the token at a grid point the caller sets. It keeps the token's
 * JSON so Undo can rebuild it from the prefab of the same name, with its old color and args.
 */
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Utils;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.M3EditorUI {
    public class RemoveTokenCommand : M3Command {

        /// <summary>
        /// The point is supplied through the public _currentPoint field, not the constructor, and
        /// must be set before Execute runs.
        /// </summary>
        public RemoveTokenCommand() {
        }

        public override void Execute() {
            var oldCopyToken = utils.GetTokenByPoint(_currentPoint);
            if (oldCopyToken != null)
                _prevTokenJson = oldCopyToken.ToJson();

            utils.RemoveTokenByPoint(_currentPoint);
        }

        public override void Undo() {
            AbstractToken token = null;
            // Clears the point before the saved token is added back there.
            utils.RemoveTokenByPoint(_currentPoint);
            token = M3Core.Instance.AddByPoint(
                    _currentPoint,
                    M3Prefabs.Instance.GetTokenByName(_prevTokenJson.name),
                    _prevTokenJson.GetColorObj(),
                    _prevTokenJson.args);
            
            var tokenToUpdate = token as ICanUpdateTarget;
            if (tokenToUpdate != null)
                tokenToUpdate.UpdateTarget();

            utils.OnChange();
        }

        public override void Redo() {
            Execute();
        }
        
        public RectPoint _currentPoint;
        private JsonToken _prevTokenJson;
    }
}
