/*
 * Base type for one piece on a match-3 grid. It keeps the piece's grid point, its mechanics
 * (inherited from the holder base), named child visuals taken from `Core.Pool`, and the DOTween
 * sequences for selection, jumping and popping. `LoadArgs` builds mechanics from JSON arguments.
 * `Pop` then builds one sequence that runs the mechanics' pop hooks, asks the cell to pop, plays
 * `PlayPopTween` (which removes the piece from the model and despawns it), and finally clears the
 * moving mark in `Core`. The piece should already be marked moving when `Pop` starts. Board
 * lookups go through `Core.tokens`, `Core.map` and `Core.Cells`, all keyed by `Point`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets;
using Assets.MeldeFen.Match3;
using Assets.Scripts;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;
using TransformExtensions = Gamelogic.Extensions.TransformExtensions;

namespace MeldeFen.Match3.Code.Token
{
	/// <summary>
	/// Checks such as `this["Crate"] &gt; 0` read a mechanic's value through the holder base's
	/// indexer. Subclasses change behaviour by overriding the virtual flags and the `OnPop`,
	/// `OnNeighbourPop`, `LoadArgsImpl` and `PlayPopTween` hooks.
	/// </summary>
	public abstract class AbstractToken : AbstractMechanicsHodler
	{
		/// <summary>
		/// Every value is a pooled transform parented to this piece. `ClearParts` despawns all of
		/// them, so anything added here must come from `Core.Pool`.
		/// </summary>
		public readonly Dictionary<string, Transform> parts = new Dictionary<string, Transform>();
		/// <summary>
		/// Grid cell of the piece, used as the key into `Core.tokens`, `Core.map` and `Core.Cells`,
		/// so it must match the piece's place in the model.
		/// </summary>
		[NonSerialized] public RectPoint Point;

		public List<string> Journal = new List<string>();

		public tk2dBaseSprite sprite;
		/// <summary>
		/// Stays null until `Pop` stores its context. `CanBeRemovedByThisPop` reads it.
		/// </summary>
		protected M3Core.PopContext popContext = null;

		/// <summary>
		/// Non-null while a refusal shake is playing, which makes `CantGoShake` ignore further
		/// requests.
		/// </summary>
		private Sequence cantGoSeq;

		private Sequence selectionSeq;
		private Sequence _jumpSeq;

		private Sequence _popSeq;

		public int id;
		/// <summary>
		/// Raw flag only. The `IsMoving` getter also reports true while the cell is under cover.
		/// </summary>
		private bool isMoving;

		private bool isSelected;

		public delegate void PositionChangeDeleagate(bool isUpdateSelf, bool isUpdateAround, RectPoint[] points);

		public event PositionChangeDeleagate VisualPositionChangedEvent;
		public event Action OnRemovedFromModelEvent;
		public event Action OnRemovedByPopEvent;
		public event Action OnAddedToModelEvent;

		protected AbstractToken()
		{
		}

		public virtual TokenColor Color {
			get { return TokenColor.All; }
			set { }
		}

		/// <summary>
		/// Write-only. It notifies `Core.Control` before starting or stopping the pulse.
		/// </summary>
		public bool IsSelected {
			set {
				isSelected = value;
				Core.Control.OnTokenSelected(Point, value);

				if (isSelected) {
					StartSelectionTween();
				}
				else {
					StopSelectionTween();
				}
			}
		}

		public void OnVisualPositionChangedEvent(bool isUpdateSelf = true, bool isUpdateAround = true, RectPoint[] points = null)
		{
			if (VisualPositionChangedEvent != null) {
				VisualPositionChangedEvent(isUpdateSelf, isUpdateAround, points);
			}
		}

		/// <summary>
		/// Kills the jump and pop sequences first, so their `OnKill` handlers run and no tween
		/// moves the transform after `ResetTokenPosition`. After that it deselects, clears the
		/// moving mark, and drops parts and mechanics.
		/// </summary>
		public virtual void Clear()
		{
			if (_jumpSeq != null) {
				_jumpSeq.Kill();
			}
			if (_popSeq != null) {
				_popSeq.Kill();
			}
			IsSelected = false;
			Core.ClearMovingMark(this, "Clear");

			ResetTokenPosition();
			ClearParts();
			ClearMechanics();
		}

		private void ClearParts()
		{
			foreach (var keyValuePair in parts) {
				DespawnPartNow(keyValuePair.Value);
			}
			parts.Clear();
		}

		/// <summary>
		/// Keys are `partKey` plus a 1-based index. Example: three prefabs, `currentValue` 1,
		/// `partKey` "Ice". The first loop removes "Ice3" and "Ice2", and the second makes sure
		/// "Ice1" exists, spawned from `prefabs[0]`. A `currentValue` of zero or less removes all
		/// of them. `currentValue` above `prefabs.Length` would index past the array.
		/// </summary>
		public void UpdateSeparatePartsView(int currentValue, string partKey, Transform[] prefabs, Action<Transform> despawnFunc)
		{
			for (var i = prefabs.Length; i > currentValue; i--) {
				var key = partKey + i;
				if (parts.ContainsKey(key)) {
					despawnFunc(parts[key]);
					parts.Remove(key);
				}
			}
		
			for (var i = currentValue; i > 0; i--) {
				var key = partKey + i;
				if (!parts.ContainsKey(key)) {
					var tr = Core.Pool.Spawn(prefabs[i - 1]);
					tr.parent = transform;
					tr.ResetScale();
					tr.localPosition = new Vector3(0, 0, -0.3f);
					parts.Add(key, tr);

					var sprite = tr.Find("Sprite").GetComponent<tk2dBaseSprite>();
					sprite.SetAlpha(1);
				}
			}
		}

		public bool IsNormalBomb {
			get { return IsBomb && !IsRainbow; }
		}

		public virtual bool CanDestroyStone {
			get { return IsNormalBomb; }
		}

		public virtual bool CanAffectNeighbours {
			get { return false; }
		}

		public virtual bool IsFixed {
			get { return this ["Crate"] > 0 || this ["Fixator"] > 0 || HasBlanket; }
		}

		public virtual bool IsInteractive {
			get {
				return IsFree;
			}
		}

		public virtual bool IsBomb {
			get { return false; }
		}

		public virtual bool CanExplode {
			get { return false; }
		}

		public virtual bool IsRainbow {
			get { return false; }
		}

		public virtual bool CanBeRemovedByThisPop {
			// `&&` binds tighter than `||`. So free pieces are removable, and so is any piece
			// whose current pop context has `byTractor` set.
			get { return IsFree || popContext != null && PopContext.byTractor; }
		}

		public virtual int BombPrice {
			get { return 0; }
		}

		/// <summary>
		/// Points that a blast set off by this piece reaches. A piece that is no bomb reaches none.
		/// </summary>
		public virtual OrderedSet<RectPoint> SelectVictims()
		{
			return new OrderedSet<RectPoint>();
		}

		public virtual void InitColor(TokenColor? tokenColor, bool forceLoadColor = false)
		{
		}

		/// <summary>
		/// A null `args` is a no-op. Each positive int argument whose key contains "Level" names a
		/// mechanic by the text before the last "Level". For example "IceLevel" = 2 gives "Ice",
		/// which (re)creates that mechanic. Then every mechanic already present or named in
		/// `mechArgs` loads its arguments, and the subclass hook runs last.
		/// </summary>
		public void LoadArgs(JsonArgs args)
		{
			if (args == null) {
				return;
			}

			foreach (var arg in args.ints) {
				if (arg.Value <= 0) {
					continue;
				}

				var i = arg.Key.LastIndexOf("Level", StringComparison.Ordinal);
				if (i < 0) {
					continue;
				}
				var key = arg.Key.Substring(0, i);
				// Only names in `KnownMechanics` may be created this way. Other "…Level" keys are
				// ignored.
				if (KnownMechanics.Contains(key)) {
					_mechanics[key] = MECH.GetByKey(key, this);
				}
			}

			// `Union` removes duplicates, so each mechanic loads its arguments once.
			var keys = _mechanics.Keys.Union(args.mechArgs.Keys);

			foreach (var key in keys) {
				var mechanic = GetMechanic(key);
				mechanic.LoadArgs(args);
			}

			LoadArgsImpl(args);
		}

		protected virtual void LoadArgsImpl(JsonArgs args)
		{
		}

		/// <summary>
		/// Runs the mechanics' `OnPop` in dictionary order. The first one that returns false stops
		/// the loop, and neither the remaining mechanics nor the subclass `OnPop` run.
		/// </summary>
		private void BasePop()
		{
			foreach (var keyValuePair in _mechanics.Values) {
				var result = keyValuePair.OnPop();
				if (!result) {
					return;
				}
			}

			OnPop();
		}

		/// <summary>
		/// Moving pieces ignore neighbour pops. A crate joins `set` when its colour is `All` or
		/// equals the popping piece's colour. Only when there is no crate does snow join
		/// unconditionally. The `HashSet` keeps repeated additions single.
		/// </summary>
		public void BaseOnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
		{
			if (IsMoving) {
				return;
			}

			if (this ["Crate"] > 0) {
				var crateMechanic = GetMechanic<Mechanic.IntMechanic.CrateIntMechanic>();
				if (crateMechanic.Color == TokenColor.All || crateMechanic.Color == token.Color) {
					set.Add(this);
				}
			}
			else
				if (this ["Snow"] > 0) {
					set.Add(this);
				}

			OnNeighbourPop(token, set);
		}

		protected virtual void OnPop()
		{
		}

		protected virtual void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
		{
		}

		/// <summary>
		/// When `property` is false the part is removed through `removeAction`. When it is true, a
		/// part is spawned only if the key is missing, so repeated calls leave one instance. The
		/// default `z` of -0.2 sets the part's local depth.
		/// </summary>
		public static void UpdateTokenPartView(Dictionary<string, Transform> parts, bool property, string partKey, Transform transform, Transform prefab, Action<Dictionary<string, Transform>, string, IPool> removeAction, Action<Transform> initAction = null, float z = -0.2f)
		{
			var pool = M3Core.Instance.Pool;
			if (!property) {
				removeAction(parts, partKey, pool);
				return;
			}
			if (!parts.ContainsKey(partKey)) {
				var part = pool.Spawn(prefab);
				M3Core.Instance.TechUtils.UpdateTokenPartView(prefab, part);
				part.gameObject.SetActive(true);
				part.parent = transform;
				part.ResetScale();
				part.localPosition = new Vector3(0, 0, z);
				parts.Add(partKey, part);

				if (initAction != null) {
					initAction(part);
				}
			}
		}

		/// <summary>
		/// `Dictionary.Remove` on a missing key simply returns false, so this is safe to call for
		/// absent parts.
		/// </summary>
		public static void SimplyRemovePart(Dictionary<string, Transform> parts, string partKey, IPool pool)
		{
			if (parts.ContainsKey(partKey)) {
				pool.Despawn(parts[partKey]);
			}
			parts.Remove(partKey);
		}

		/// <summary>
		/// Unparents the part so the effect stays where it is, grows it over 0.3s, then fades it
		/// over 0.1s. Despawning waits for the sequence's kill. The caller must still remove the
		/// entry from `parts`.
		/// </summary>
		public void DespawnPartWithScaleTween(Transform part)
		{
			var seq = DOTween.Sequence();
			part.parent = null;
			var sprite = part.Find("Sprite").GetComponent<tk2dBaseSprite>();

			seq.Append(part.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.3f));
			seq.Append(sprite.DOFade(0, 0.1f));
			seq.OnKill(() => { Core.Pool.Despawn(part); });
		}

		public void DespawnPartNow(Transform part)
		{
			Core.Pool.Despawn(part);
		}

		/// <summary>
		/// The setter stores only the raw flag. The lock sprite is shown or removed only when
		/// `Core.showLocks` is on.
		/// </summary>
		public bool IsMoving {
			get {
				return isMoving || HasBlanket;
			}
			set {
				isMoving = value;

				if (!Core.showLocks) {
					return;
				}

				AbstractToken.UpdateTokenPartView(parts, isMoving, "movingLock", transform, AbstractMechanicNode<CellMechanicNode>.Instance.MovingLock,
					(dictionary, partKey, arg3) => SimplyRemovePart(dictionary, partKey, arg3), null, -0.2f);
			}
		}

		public float NeighbourDelay { get; set; }

		/// <summary>
		/// Reads the raw field, but cover is still excluded because `IsInteractive` defaults to
		/// `IsFree`, which checks `HasBlanket`.
		/// </summary>
		public bool IsInteractiveAndFree {
			get { return !isMoving && IsInteractive; }
		}

		public bool IsHiddenUnderCoverMechanic {
			get {
				return this["Crate"] > 0;
			}
		}

		public virtual bool IsReadyForMatching {
			// A piece can be matched only with a real colour, no motion, no crate and no top cover
			// over its point.
			get { return Color != TokenColor.Empty && !isMoving && this ["Crate"] == 0 && !TopCoverMechanicNode.IsUnderCover(Point); }
		}

		public virtual bool IsImmuneToBombs {
			get { return false; }
		}

		public M3Core.PopContext PopContext {
			get { return popContext; }
		}


		/// <summary>
		/// Looks N, E, S, W for two `SimpleToken`s in a row at `Point + d` and `Point + 2d`. It
		/// returns the first such triple, starting with this piece's own point, or null if none is
		/// found. This piece's own type is not checked.
		/// </summary>
		public List<RectPoint> GetM3Neighbours()
		{
			var map = Core.tokens;
			var directions = new[] {RectPoint.North, RectPoint.East, RectPoint.South, RectPoint.West};
			for (var i = 0; i < directions.Length; i++) {
				var one = Point + directions[i];
				var two = Point + directions[i] * 2;
				AbstractToken oneToken, twoToken;
				map.TryGetValue(one, out oneToken);
				map.TryGetValue(two, out twoToken);
				if (oneToken != null && twoToken != null && oneToken is SimpleToken && twoToken is SimpleToken) {
					return new List<RectPoint> {Point, one, two};
				}
			}
			return null;
		}

		/// <summary>
		/// Adds one entry per adjacent `SimpleToken`, holding this piece's point and the direction.
		/// The list is empty when there are none.
		/// </summary>
		public List<M3Scanner.ScannerResult> GetNeighbourResults()
		{
			var map = Core.tokens;
			var List = new List<M3Scanner.ScannerResult>();
			var directions = new[] {RectPoint.North, RectPoint.East, RectPoint.South, RectPoint.West};
			for (var i = 0; i < directions.Length; i++) {
				var one = Point + directions[i];
				AbstractToken oneToken;
				map.TryGetValue(one, out oneToken);
				
				if (oneToken != null && oneToken is SimpleToken) {
					List.Add(new M3Scanner.ScannerResult {one = Point, direction = directions[i]});
				}
			}
			return List;
		}

		private void ResetSpriteAlpha(Transform tr)
		{
			tr.GetComponentInChildren<tk2dBaseSprite>().SetAlpha(1);
		}

		/// <summary>
		/// Restores the scale and rotation of the root and of the optional "Scaler" child, then
		/// snaps to the cell's position. `Point` must exist in `Core.map`.
		/// </summary>
		public void ResetTokenPosition()
		{
			var tr = transform;
			tr.ResetScale();
			tr.ResetRotation();

			var scaler = tr.Find("Scaler");
			if (scaler != null) {
				scaler.ResetScale();
				scaler.ResetRotation();
			}

			tr.localPosition = Core.map[Point];
		}

		/// <summary>
		/// Squashes to 0.8 along the axis of `dir` and nudges 50 units that way over 0.17s, then
		/// eases back. Example: `dir` (1,0) scales to (0.8,1) and moves +50 in x. The return target
		/// is the position read while the sequence is built.
		/// </summary>
		public void CantGoShake(RectPoint dir)
		{
			if (cantGoSeq != null) {
				return;
			}
			cantGoSeq = DOTween.Sequence();

			cantGoSeq.OnKill(() => {
				cantGoSeq = null;
			});
			var vector3 = new Vector3(dir.X, dir.Y);
			var X = dir.X == 0 ? 1f : 0.8f;
			var Y = dir.Y == 0 ? 1f : 0.8f;
			var tr = transform;
			cantGoSeq.Append(tr.DOScale(new Vector3(X, Y, 1f), 0.17f).SetEase(Ease.InQuad));
			cantGoSeq.Join(tr.DOLocalMove(tr.localPosition + vector3 * 50, 0.17f).SetEase(Ease.InQuad));

			cantGoSeq.Append(tr.DOScale(new Vector3(1, 1, 1), 0.17f).SetEase(Ease.OutQuad));
			cantGoSeq.Join(tr.DOLocalMove(tr.localPosition, 0.17f).SetEase(Ease.OutQuad));
			cantGoSeq.AppendCallback(() => {
				cantGoSeq = null;
			});
		}

		/// <summary>
		/// Bombs do not pulse, and an already running pulse is kept. It pulses "Scaler" if present,
		/// otherwise the root, between 1.0 and 1.1 every 1.9s, forever. `OnKill` restores the scale
		/// of that same transform.
		/// </summary>
		private void StartSelectionTween()
		{
			if (this is AbstractBomb) {
				return;
			}
			if (selectionSeq != null) {
				return;
			}
			var tr = transform;
			var scalerTr = tr.Find("Scaler");
			
			if (scalerTr != null) {
				tr = scalerTr;
			}

			tr.SetScaleXYZ(1,1,1);
			
			selectionSeq = DOTween.Sequence();
			selectionSeq.OnKill(() => {
				selectionSeq = null;
				tr.SetScaleXYZ(1,1,1);
			});
			selectionSeq.Append(tr.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.95f));
			selectionSeq.Append(tr.DOScale(new Vector3(1, 1, 1), 0.95f));
			selectionSeq.SetLoops(-1);
		}
		
		/// <summary>
		/// Also resets the root scale, in case the pulse ran on the root.
		/// </summary>
		public void StopSelectionTween()
		{
			if (selectionSeq == null) {
				return;
			}
			selectionSeq.Kill();
			selectionSeq = null;
			transform.SetScaleXYZ(1,1,1);
		}

		/// <summary>
		/// Pieces with snow do not bounce. The duration scales with the simulation speed: a
		/// per-cell time of 0.187 gives 0.1s per half, and 0.374 gives 0.2s. The piece rises 8
		/// units and returns to the y read at build time.
		/// </summary>
		public void Jump()
		{
			KillJump();

			if (this ["Snow"] > 0) {
				return;
			}
			
			_jumpSeq = DOTween.Sequence();
			_jumpSeq.OnKill(() => { _jumpSeq = null; });
			var tr = transform;
			var tr0 = tr.GetChild(0);
			_jumpSeq.AppendCallback(() => {
				Core.SoundController.Play(AbstractMechanicNode<CellMechanicNode>.Instance.TokenFall, 1);
			});
			var dur = 0.1f*Core.simulationDurationPerCell/0.187f;
			_jumpSeq.Append(tr.DOLocalMoveY(tr.localPosition.y + 8, dur).SetEase(Ease.OutCirc));
			_jumpSeq.Append(tr.DOLocalMoveY(tr.localPosition.y, dur).SetEase(Ease.InCirc));
			_jumpSeq.AppendCallback(() => {
				_jumpSeq = null;
			});
		}

		public void KillJump()
		{
			if (_jumpSeq != null) {
				_jumpSeq.Kill();
			}
		}

		/// <summary>
		/// Requires a "Scaler" child. Adds itself to `shakingList` for the caller. Runs about 0.8s,
		/// and a non-negative `i` staggers the start by `i` × 0.65s (i = 2 gives 1.3s). The caller
		/// receives and owns the sequence.
		/// </summary>
		public Sequence Shake(List<AbstractToken> shakingList, int i = -1)
		{
			var shakeSeq = DOTween.Sequence();
			var tr = transform.Find("Scaler");

			shakingList.Add(this);
			shakeSeq.Append(tr.DORotate(new Vector3(0, 0, 5), 0.2f));
			shakeSeq.Join(tr.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.4f));
			shakeSeq.Append(tr.DORotate(new Vector3(0, 0, 0), 0.2f));
			shakeSeq.Append(tr.DORotate(new Vector3(0, 0, 5), 0.2f));
			shakeSeq.Append(tr.DORotate(new Vector3(0, 0, 0), 0.2f));
			shakeSeq.Join(tr.DOScale(new Vector3(1, 1, 1), 0.2f));
			if (i >= 0) {
				shakeSeq.SetDelay(i * 0.65f);
			}
			return shakeSeq;
		}

		/// <summary>
		/// `CanBeRemovedByThisPop` is evaluated here, before `BasePop` runs, so changes a mechanic
		/// makes during its pop do not alter whether the cell pop and removal tween are queued. The
		/// context is stored first because that check reads it.
		/// </summary>
		public Sequence Pop(M3Core.PopContext context, bool isCreatesBomb, float delay = 0)
		{
			if (!IsMoving) {
				UnityEngine.MonoBehaviour.print("WTF? Popping not moving stuff");
			}
			popContext = context;
			if (Core.goingToJump.Contains(this)) {
				Core.RemoveFromJumping(this);
			}

			IsSelected = false;

			var tr = transform;
			tr.SetScaleXY(1, 1);
			tr.SetLocalZ(-1);
			// The pop tween lasts 7 × `baseDuration`, i.e. one cell's simulation time. For example
			// 0.21 gives 0.03 per unit.
			var baseDuration = Core.simulationDurationPerCell / 7f;

			var collectableTarget = GetCollectableTarget();
			_popSeq = DOTween.Sequence();
			if (delay > 0) {
				_popSeq.AppendInterval(delay);
			}
			_popSeq.AppendInterval(0.001f);
			_popSeq.AppendCallback(BasePop);
			_popSeq.AppendInterval(0.001f);
			if (CanBeRemovedByThisPop) {
				if ((GetType().Name.Equals("TrayToken"))) {
					UnityEngine.MonoBehaviour.print("removing...");
				}
				_popSeq.AppendCallback(()=> {
					Core.Cells[Point].OnPop(context);
				});
				PlayPopTween(isCreatesBomb, tr, baseDuration, collectableTarget);
			}
			_popSeq.AppendInterval(0.001f);
			_popSeq.AppendCallback(() => {
				
				if (!IsMoving) {
					UnityEngine.Debug.LogError("wtf, not moving");
					AbstractToken actToken;
					Core.tokens.TryGetValue(Point, out actToken);
					UnityEngine.MonoBehaviour.print("Is alive: " + Equals(actToken));
					Core.printToken("POP", this);
				}
				Core.ClearMovingMark(this, "Token.Pop()");
			});
			// With `isCreatesBomb`, `PlayPopTween` skips removal, so the despawn happens here
			// through `DespawnOnPop`. The alpha is restored for pool reuse.
			_popSeq.OnKill(() => {
				if (isCreatesBomb) {
					DespawnOnPop(tr, collectableTarget);
					
				}
				sprite.SetAlpha(1);
				_popSeq = null;
				
			});

			return _popSeq;
		}

		protected virtual PuzzleTargetInst GetCollectableTarget()
		{
			return null;
		}

		/// <summary>
		/// The default ignores `collectableTarget` and returns the transform to the pool.
		/// </summary>
		protected virtual void DespawnOnPop(Transform tr, PuzzleTargetInst collectableTarget)
		{
			Core.Pool.Despawn(tr);
		}


		/// <summary>
		/// Visual pop only. There is no context, no `BasePop`, no cell pop and no clearing of the
		/// moving mark. `OnKill` clears `_popSeq` only if it still refers to this sequence.
		/// </summary>
		public void Pop()
		{
			var seq = DOTween.Sequence();
			seq.OnKill(() => {
				if (_popSeq == seq) {
					_popSeq = null;
				}
			});
			_popSeq = seq;
			PlayPopTween(false, transform, Core.simulationDurationPerCell / 7f, null);
		}

		/// <summary>
		/// Appends to `_popSeq`, which must already exist. It plays sound and effect, scales to 1.2
		/// over 3 units, to 0.8 over 3, then to 0.3 over 1 while fading. Unless a bomb is being
		/// created, it then removes the piece from the model and despawns it, but only if the piece
		/// is still marked moving.
		/// </summary>
		protected virtual void PlayPopTween(bool isCreatesBomb, Transform tr, float baseDuration, PuzzleTargetInst collectableTarget)
		{
			_popSeq.AppendCallback(() => {
				Core.SoundController.PlayPop(this);
			});
			_popSeq.AppendCallback(ShopPopFx);
			_popSeq.Append(tr.DOScale(new Vector3(1.2f, 1.2f, 1f), baseDuration*3).SetEase(Ease.OutCirc));
			_popSeq.Append(tr.DOScale(new Vector3(0.8f, 0.8f, 1f), baseDuration*3).SetEase(Ease.InCirc));

			_popSeq.Append(tr.DOScale(new Vector3(0.3f, 0.3f, 1f), baseDuration).SetEase(Ease.InCirc));

			var t = sprite.DOFade(0, baseDuration);
			// Alpha is restored after the fade so the pooled sprite is visible on reuse.
			t.OnComplete(() => {
				sprite.SetAlpha(1);
			});
			_popSeq.Join(t);

			_popSeq.AppendCallback(() => {
				if (isCreatesBomb) {
					return;
				}
				if (!IsMoving) {
					UnityEngine.Debug.LogError("wtf? rm not moving " + id);
					ResetTokenPosition();
					return;
				}
				
				RemoveFromModelByPop();
				Core.Pool.Despawn(transform);
			});
		}

		protected void RemoveFromModelByPop()
		{
			Core.RemoveTokenFromModel(Point);
			OnOnRemovedByPopEvent();
		}

		/// <summary>
		/// Normal bombs show the blast effect instead. Other pieces spawn a pop particle at the
		/// cell, which is despawned when the 1.1s delay sequence is killed.
		/// </summary>
		public void ShopPopFx()
		{
			if (IsNormalBomb) {
				ShowBlowFx();
				return;
			}
			var tokenBlow = Core.Pool.Spawn(AbstractMechanicNode<CellMechanicNode>.Instance.TokenPop);
			var pos = Core.map[Point];
			pos.z = -5f;
			tokenBlow.localPosition = pos;
			tokenBlow.GetComponent<ParticleSystem>().Play();
			var delay = DOTween.Sequence();
			delay.AppendInterval(1.1f);
			delay.OnKill(() => {
				Core.Pool.Despawn(tokenBlow);
			});

		}

		public Sequence ShowBlowFx()
		{
			// `BombPrice - 1` is clamped to 0..1, so a price of 0 or 1 picks the first blast
			// effect and 2 or more picks the second.
			var blowFx = Core.Pool.Spawn(AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BlowFxs[Mathf.Clamp(BombPrice - 1, 0, 1)]);
			var pos = Core.map[Point];
			pos.z = -5f;
			blowFx.localPosition = pos;
			blowFx.GetChild(0).GetComponent<ParticleSystem>().Play();
			var delay = DOTween.Sequence();
			delay.AppendInterval(5);
			delay.OnKill(() => {
				Core.Pool.Despawn(blowFx);
			});
			return delay;
		}

		public void ShowAppearenceFx()
		{
			// Parented to the piece, so the glow follows it while playing.
			var tokenGlow = Core.Pool.Spawn(AbstractMechanicNode<CellMechanicNode>.Instance.BonusFx);
			tokenGlow.parent = transform;
			tokenGlow.SetLocalXYZ(0, 0, -7f);
			tokenGlow.GetChild(0).GetComponent<ParticleSystem>().Play();
			var delay = DOTween.Sequence();
			delay.AppendInterval(5);
			delay.OnKill(() => {
				Core.Pool.Despawn(tokenGlow);
			});
		}

		public void ShowAppearanceTween()
		{
			// The circle shrinks from 2 to 1 over 0.9s while turning 90° over 1.2s, fades from
			// 0.9s over 0.3s, and is despawned when complete.
			var circle = Core.Pool.Spawn(AbstractMechanicNode<CellMechanicNode>.Instance.Circle);
			circle.parent = transform;
			var pos = Vector3.zero;
			pos.z = -5f;
			circle.localPosition = pos;
			circle.localScale = new Vector3(2, 2, 1);
			circle.localEulerAngles = new Vector3(0, 0, 0);
			var sprite = circle.GetComponent<tk2dBaseSprite>();
			sprite.SetAlpha(0.8f);

			var seq = DOTween.Sequence();
			seq.Append(circle.DOScale(1, 0.9f));
			seq.Join(circle.DOLocalRotate(new Vector3(0, 0, 90), 1.2f));
			seq.Insert(0.9f, sprite.DOFade(0, 0.3f));
			seq.OnComplete(() => {
				Core.Pool.Despawn(circle);
			});
		}

		protected void ShowExplosionTween()
		{
			var circle = Core.Pool.Spawn(AbstractMechanicNode<CellMechanicNode>.Instance.Circle);
			var pos = Core.map[Point];
			pos.z = -5f;
			circle.localPosition = pos;
			circle.localScale = new Vector3(0.8f, 0.8f, 1f);
			var sprite = circle.GetComponent<tk2dBaseSprite>();
			sprite.SetAlpha(0);

			var seq = DOTween.Sequence();
			seq.Append(sprite.DOFade(0.8f, 0.1f));
			// The ring grows to 1 + `BombPrice`, e.g. price 2 gives scale 3.
			seq.Append(circle.DOScale(1f*(1 + BombPrice), 0.3f).SetEase(Ease.Linear));
			seq.Insert(0.3f, sprite.DOFade(0, 0.1f));
			seq.OnComplete(() => {
				Core.Pool.Despawn(circle);
			});
		}

		/// <summary>
		/// Three shards at 180 + {-60, 0, 60} degrees, each jittered by up to ±10. With sin for x
		/// and cos for y, 180° points straight down, so the shards fan downward 35 units, then fall
		/// 200 while spinning and fading.
		/// </summary>
		public void ShowDebrisTween(Transform prefab)
		{
			var count = 3;
			var delta = 60;
			for (var i = 0; i < count; i++) {
				var angle = i * delta - (count * delta / 2 - delta / 2) + 180 + (int)(UnityEngine.Random.Range(-0.5f, 0.5f) * 20);
				var z = -5;
				var deltaPos = new Vector3(Mathf.Sin(angle * Mathf.PI / 180) * 35, Mathf.Cos(angle * Mathf.PI / 180) * 35, z);

				var debris = Core.Pool.Spawn(prefab);
				var pos = transform.localPosition;
				pos.z = z;
				debris.localPosition = pos;
				var sprite = debris.GetComponent<tk2dBaseSprite>();
				sprite.SetAlpha(0.8f);

				var seq = DOTween.Sequence();
				seq.Append(debris.DOBlendableLocalMoveBy(deltaPos, 0.1f));
				seq.Join(debris.DOBlendableLocalMoveBy(Vector3.down * 200, 0.7f).SetEase(Ease.InQuad));
				seq.Join(debris.DOLocalRotate(new Vector3(0, 0, UnityEngine.Random.Range(-0.5f, 0.5f) * 480), 0.8f, RotateMode.FastBeyond360));
				seq.Insert(0.59999996f, sprite.DOFade(0, 0.2f));
				seq.OnKill(() => {
					Core.Pool.Despawn(debris);
				});
			}
		}
		/// <summary>
		/// Order South, East, North, West. `ApplyByMainDirections` visits neighbours in this order.
		/// </summary>
		public static readonly RectPoint[] directions = {RectPoint.South, RectPoint.East, RectPoint.North, RectPoint.West};

		/// <summary>
		/// The callback runs only for neighbours that exist and are not moving. Cells under cover
		/// count as moving.
		/// </summary>
		public void ApplyByMainDirections(Action<AbstractToken> callback)
		{
			var tokenPoint = Point;
			for (var i = 0; i < 4; i++) {
				var p = tokenPoint + directions[i];
				AbstractToken token;
				Core.tokens.TryGetValue(p, out token);
				if (token != null && !token.IsMoving) {
					callback(token);
				}
			}
		}

		public virtual void Init(M3Core _m3Core)
		{
		}

		/// <summary>
		/// The name is the runtime type name, and the colour is stored as its integer value.
		/// </summary>
		public JsonToken ToJson()
		{
			return new JsonToken {
				x = Point.X,
				y = Point.Y,
				name = GetType().Name,
				color = (int)Color,
				args = GetArgsNullable()
			};
		}

		/// <summary>
		/// Forwards only to mechanics whose value is above zero. `OnShiftMinus` below follows the
		/// same rule.
		/// </summary>
		public virtual void OnShiftPlus()
		{
			foreach (var mechanicKV in _mechanics) {
				if (this [mechanicKV.Key] > 0) {
					mechanicKV.Value.OnShiftPlus();
				}
			}
		}

		public virtual void OnShiftMinus()
		{
			foreach (var mechanicKV in _mechanics) {
				if (this [mechanicKV.Key] > 0) {
					mechanicKV.Value.OnShiftMinus();
				}
			}
		}

		private static readonly HashSet<string> KnownMechanics = new HashSet<string> {"Flasher", "Ice", "Fixator", "Crate", "Snow"};

		/// <summary>
		/// Fades every tk2d sprite under the piece, including attached parts, each with the same
		/// delay.
		/// </summary>
		public virtual void Fade(float target, float duration, float delay = 0)
		{
			var sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>();
			for (var i = 0; i < sprites.Length; i++) {
				sprites[i].DOFade(target, duration).SetDelay(delay);
			}
		}

		/// <summary>
		/// Throws `KeyNotFoundException` for an absent key and `InvalidCastException` for a wrong
		/// `T`.
		/// </summary>
		public T GetMechanic<T>(string key)
		{
			return (T)(object)_mechanics[key];
		}

		public virtual void OnLostSelection()
		{
		}

		/// <summary>
		/// Registers a "tFreq" value of 0 under this type's name.
		/// </summary>
		protected void InitWithFrequencySetting()
		{
			Core.AddJsonMechanic(GetType().Name, new JsonMechanic {Values = new Dictionary<string, int> {{"tFreq", 0}}});
		}

		public void OnRemovedFromModel()
		{
			if (OnRemovedFromModelEvent != null) {
				OnRemovedFromModelEvent();
			}
		}

		public void OnAddedToModel()
		{
			if (OnAddedToModelEvent != null) {
				OnAddedToModelEvent();
			}
		}

		protected void OnOnRemovedByPopEvent()
		{
			// Copied to a local before the null check and call.
			var handler = OnRemovedByPopEvent;
			if (handler != null) {
				handler();
			}
		}

		public int GetIndexOfColor()
		{
			// Gives -1 when `Color` is not in the list, e.g. the default `All` unless the list
			// contains it.
			return AbstractColorToken.ColorList.IndexOf(Color);
		}

		public virtual void OnSelectedInToolbar()
		{
		}

		/// <summary>
		/// Cover over the cell makes a piece not free, even if the base would allow it.
		/// </summary>
		public override bool IsFree {
			get { return base.IsFree && !HasBlanket; }
		}

		private bool HasBlanket {
			get { return TopCoverMechanicNode.IsUnderCover(Point); }
		}

	}
}
