/*
 * Maps names used by level data to tokens and game objects for the match-3 board. A lazily built
 * dictionary merges a fixed name-to-factory table with the core controller's own factories, plus
 * one editor-only entry. Name lookups go through that dictionary. GetGOByName first handles a few
 * mechanic names directly and strips a trailing "Generator" before falling back to it. Target
 * icons come from a factory on the target instance, and plain tokens are recoloured to the
 * requested color.
 */
using System;
using System.Collections.Generic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Tutorial;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using UnityEngine;

namespace Assets.MeldeFen.Match3
{
    public class M3Prefabs : Singleton<M3Prefabs>
    {
        public InstructorController instructorBlock;
        public FingerController instructorFinger;
        public Transform instructorMask;
        public GameObject ChooseTokenView;

        /// <summary>
        /// Merged table cache; null until TokenMakers is first read, then reused for every later
        /// lookup.
        /// </summary>
        private Dictionary<String, Func<AbstractToken>> _tokenMakers;
        /// <summary>
        /// Each entry is a factory rather than a token, so a mechanic node singleton is resolved
        /// only when the factory is invoked, not when this table is built.
        /// </summary>
        private readonly Dictionary<String, Func<AbstractToken>> _baseTokenMakers = new Dictionary<string, Func<AbstractToken>>
            {
                {"SimpleToken", () => AbstractMechanicNode<CellMechanicNode>.Instance.SimpleToken},
                {"SnowToken", () => AbstractMechanicNode<SnowMechanicNode>.Instance.Token},
                {"StoneToken", () => AbstractMechanicNode<StoneMechanicNode>.Instance.Token},
                {"NutToken", () => AbstractMechanicNode<NutMechanicNode>.Instance.Token},
                {"ConeToken", () => AbstractMechanicNode<ConeMechanicNode>.Instance.Token},
                {"EggToken", () => AbstractMechanicNode<EggMechanicNode>.Instance.Token},
                {"HoneyToken", () => AbstractMechanicNode<GooMechanicNode>.Instance.Token}, 
                {"HoneyJarToken", () => AbstractMechanicNode<GooMechanicNode>.Instance.JarToken},
                {"HoneyCombToken", () => AbstractMechanicNode<GooMechanicNode>.Instance.CombToken},
                {"CountdownToken", () => AbstractMechanicNode<CountdownMechanicNode>.Instance.Token},
                {"MovesAdditionToken", () => AbstractMechanicNode<MovesAdditionMechanicNode>.Instance.Token}, 
                {"RocketBasket", () => AbstractMechanicNode<RocketBasketMechanicNode>.Instance.Token},
                {"DuplicatorToken", () => AbstractMechanicNode<DuplicatorMechanicNode>.Instance.Token},
                {"EmptyToken", () => AbstractMechanicNode<CellMechanicNode>.Instance.EmptyToken},
                {"GlassBlockToken", () => AbstractMechanicNode<WaterMechanicNode>.Instance.GlassBlockToken},
                {"GlassBlockToken2", () => AbstractMechanicNode<WaterMechanicNode>.Instance.GlassBlockToken2},
                {"GunToken", () => AbstractMechanicNode<GunMechanicNode>.Instance.Token},
                {"AmanitaToken", () => AbstractMechanicNode<AmanitaMechanicNode>.Instance.Token},
                {"CocosNutToken", () => AbstractMechanicNode<CocosNutMechanicNode>.Instance.Token}
            };


        public Dictionary<string, Func<AbstractToken>> TokenMakers
        {
            get
            {
                // Once built, the table is not rebuilt, so factories the core controller adds
                // after the first read are not seen here.
                if (_tokenMakers != null) return _tokenMakers;

                var tokenMakers = new Dictionary<string, Func<AbstractToken>>();
                // Base entries go in first, then the core controller's, so that controller must be
                // available on first access.
                tokenMakers.AddRange(_baseTokenMakers);
                tokenMakers.AddRange(Singleton<M3Core>.Instance.Control.TokenMakers);

                if (Application.isEditor)
                {
                    // Dictionary.Add throws if an earlier table already defined this name.
                    tokenMakers.Add("BombMatch4Ball", () => AbstractMechanicNode<BallMechanicNode>.Instance.Token);
                }

                _tokenMakers = tokenMakers;
                return _tokenMakers;
            }
        }
        
        public GameObject GetGOByTargetTypeInst(PuzzleTargetInst type, TokenColor targetTokenColor)
        {
            var f = type.IconGO;
            // With no icon factory this returns a new empty GameObject, which Unity places in the
            // active scene, rather than null.
            if (f == null) return new GameObject();

            var icon = f();
            // The icon may be a token or a plain GameObject; any other type falls through to the
            // final cast and yields null.
            var abstractToken = icon as AbstractToken;
            if (abstractToken != null)
            {
                var tokenGO = abstractToken.gameObject;
                var simpleToken = abstractToken as SimpleToken;
                if (simpleToken != null)
                {
                    // Only SimpleToken is recoloured; other tokens keep their own look and
                    // targetTokenColor is ignored.
                    simpleToken.SimplySetColor(targetTokenColor);
                }

                return tokenGO;
            }

            return icon as GameObject;
        }
        
        public GameObject GetGOByName(string mechanicName)
        {
            if (mechanicName.Equals("Flasher"))
            {
                return AbstractMechanicNode<FlasherMechanicNode>.Instance.Flasher.gameObject;
            }

            if (mechanicName.Equals("Dirt"))
            {
                return AbstractMechanicNode<DirtMechanicNode>.Instance.Dirt.gameObject;
            }
            if (mechanicName.Equals("Beetle"))
            {
                return AbstractMechanicNode<BeetleMechanicNode>.Instance.Beetle.gameObject;
            }
            
            // The Bobbers target name resolves to the same Beetle object as "Beetle".
            if (mechanicName.Equals(PuzzleTargetType.Bobbers.ToString()))
            {
                return AbstractMechanicNode<BeetleMechanicNode>.Instance.Beetle.gameObject;
            }
            if (mechanicName.EndsWith("Generator"))
            {
                // Cuts from "Generator" to the end, e.g. "SnowTokenGenerator" becomes "SnowToken",
                // so generators share their token's prefab.
                mechanicName = mechanicName.Remove(mechanicName.IndexOf("Generator", StringComparison.Ordinal));
            }
            var token = GetTokenByName(mechanicName);
            // Names unknown to the token table give null, unlike the missing-icon case above.
            if (token == null) return null;
            return token.gameObject;
        }
        
        public AbstractToken GetTokenByName(string tokenName)
        {
            Func<AbstractToken> f;
            // Reading TokenMakers builds the table on first use; for a missing key f stays null,
            // so the call below returns null instead of throwing.
            TokenMakers.TryGetValue(tokenName, out f);
            return f?.Invoke();
        }
    }
}
