/*
 * Holds fixed layout tables for seven player slots. For each slot it stores hole-card positions
 * for the default and omaha game types, card positions after a flip, a card rotation, and player
 * and indicator positions. Five shared board-card positions are stored as well. The constructor
 * fills every table once, and GetInstance builds the single instance on first use. Getters index
 * the tables by slot, and those with omaha variants choose the table from Global.gameType on every
 * call, so a change of game type takes effect without rebuilding.
 */
using UnityEngine;
using System.Collections.Generic;
public class Settings
{

    private static Settings m_settings;
    /// <summary>
    /// Two card positions per slot, 10 units apart along x. Slots 1 and 5 step along y instead;
    /// these are the side slots that m_cardRotation turns by 90 degrees.
    /// </summary>
    private readonly List<List<Vector3>> m_cardPos;
    /// <summary>
    /// Four cards per slot with the same 10-unit step. E.g. slot 0 runs x 194 to 224 at y 103,
    /// centred on 209, where the two-card pair 205/215 centres on 210.
    /// </summary>
    private readonly List<List<Vector3>> m_cardPosOmaha;
    /// <summary>
    /// Two positions per slot for use after a flip, spread wider than m_cardPos. Slot 0 goes from
    /// 205/215 to 195/225, a 30-unit gap. Side slots spread along x at y 0, 20 units apart.
    /// </summary>
    private readonly List<List<Vector3>> m_cardsPosAfterFlip;
    /// <summary>
    /// Z rotation in degrees per slot: -90 for slot 1, 90 for slot 5, and 0 for all others.
    /// </summary>
    private readonly List<float> m_cardRotation;
    /// <summary>
    /// Player anchors mirrored in x: slot 0 at x 213 pairs with slot 6 at -213, slot 1 with slot 5,
    /// and slot 2 with slot 4. Slot 3 sits at x 0.
    /// </summary>
    private readonly List<Vector3> m_playersPos;
    /// <summary>
    /// Omaha anchors: the bottom row moves from y -160 to -206, and the side slots move out to x
    /// 503 and -503.
    /// </summary>
    private readonly List<Vector3> m_playersPosOmaha;
    private readonly List<Vector3> m_indicatorPos;
    /// <summary>
    /// Differs from m_indicatorPos only at slot 5, where x is -327 instead of -291.
    /// </summary>
    private readonly List<Vector3> m_indicatorPosOmaha;
    /// <summary>
    /// Five board positions on the x axis, 55 units apart from -110 to 110 and centred on 0.
    /// </summary>
    private readonly List<Vector3> m_gameCardsPos;

    /// <summary>
    /// Each block builds one slot's list and appends it, so append order is the slot index.
    /// Inserting or reordering a block shifts every later slot, and every per-slot table must keep
    /// seven entries in the same order.
    /// </summary>
    public Settings()
    {
        m_cardPos = new List<List<Vector3>>();
        // pos is reassigned to a new list before each block, so every slot keeps its own list.
        List<Vector3> pos;

        pos = new List<Vector3>();
        pos.Add(new Vector3(205.0f, 104.0f, 0.0f));
        pos.Add(new Vector3(215.0f, 104.0f, 0.0f));
        m_cardPos.Add(pos);

        pos = new List<Vector3>();
        pos.Add(new Vector3(346.0f, 16.0f, 0.0f));
        pos.Add(new Vector3(346.0f, 26.0f, 0.0f));
        m_cardPos.Add(pos);

        pos = new List<Vector3>();
        pos.Add(new Vector3(263.0f, -60.0f, 0.0f));
        pos.Add(new Vector3(273.0f, -60.0f, 0.0f));
        m_cardPos.Add(pos);


        pos = new List<Vector3>();
        pos.Add(new Vector3(0.0f, -60.0f, 0.0f));
        pos.Add(new Vector3(10.0f, -60.0f, 0.0f));
        m_cardPos.Add(pos);

        pos = new List<Vector3>();
        pos.Add(new Vector3(-265.0f, -60.0f, 0.0f));
        pos.Add(new Vector3(-255.0f, -60.0f, 0.0f));
        m_cardPos.Add(pos);

        pos = new List<Vector3>();
        pos.Add(new Vector3(-326.0f, 22.0f, 0.0f));
        pos.Add(new Vector3(-326.0f, 12.0f, 0.0f));
        m_cardPos.Add(pos);

        pos = new List<Vector3>();
        pos.Add(new Vector3(-215.0f, 104.0f, 0.0f));
        pos.Add(new Vector3(-205.0f, 104.0f, 0.0f));
        m_cardPos.Add(pos);

        //Omaha
        m_cardPosOmaha = new List<List<Vector3>>();

        pos = new List<Vector3>();
        pos.Add(new Vector3(194.0f, 103.0f, 0.0f));
        pos.Add(new Vector3(204.0f, 103.0f, 0.0f));
        pos.Add(new Vector3(214.0f, 103.0f, 0.0f));
        pos.Add(new Vector3(224.0f, 103.0f, 0.0f));
        m_cardPosOmaha.Add(pos);
        
        pos = new List<Vector3>();
        pos.Add(new Vector3(346.0f, 26.0f, 0.0f));
        pos.Add(new Vector3(346.0f, 16.0f, 0.0f));
        pos.Add(new Vector3(346.0f, 6.0f, 0.0f));
        pos.Add(new Vector3(346.0f, -4.0f, 0.0f));
        m_cardPosOmaha.Add(pos);

        pos = new List<Vector3>();
        pos.Add(new Vector3(247.0f, -60.0f, 0.0f));
        pos.Add(new Vector3(257.0f, -60.0f, 0.0f));
        pos.Add(new Vector3(267.0f, -60.0f, 0.0f));
        pos.Add(new Vector3(277.0f, -60.0f, 0.0f));
        m_cardPosOmaha.Add(pos);


        pos = new List<Vector3>();
        pos.Add(new Vector3(0.0f, -60.0f, 0.0f));
        pos.Add(new Vector3(10.0f, -60.0f, 0.0f));
        pos.Add(new Vector3(20.0f, -60.0f, 0.0f));
        pos.Add(new Vector3(30.0f, -60.0f, 0.0f));
        m_cardPosOmaha.Add(pos);

        pos = new List<Vector3>();
        pos.Add(new Vector3(-265.0f, -60.0f, 0.0f));
        pos.Add(new Vector3(-255.0f, -60.0f, 0.0f));
        pos.Add(new Vector3(-245.0f, -60.0f, 0.0f));
        pos.Add(new Vector3(-235.0f, -60.0f, 0.0f));
        m_cardPosOmaha.Add(pos);

        pos = new List<Vector3>();
        pos.Add(new Vector3(-326.0f, 22.0f, 0.0f));
        pos.Add(new Vector3(-326.0f, 12.0f, 0.0f));
        pos.Add(new Vector3(-326.0f, 2.0f, 0.0f));
        pos.Add(new Vector3(-326.0f, -8.0f, 0.0f));
        m_cardPosOmaha.Add(pos);

        pos = new List<Vector3>();
        pos.Add(new Vector3(-215.0f, 104.0f, 0.0f));
        pos.Add(new Vector3(-205.0f, 104.0f, 0.0f));
        pos.Add(new Vector3(-195.0f, 104.0f, 0.0f));
        pos.Add(new Vector3(-185.0f, 104.0f, 0.0f));
        m_cardPosOmaha.Add(pos);
        //Omaha end

        m_cardsPosAfterFlip = new List<List<Vector3>>();

        // Same reuse pattern as pos, with a new list for each slot.
        List<Vector3> posBidder;

        posBidder = new List<Vector3>();
        posBidder.Add(new Vector3(195.0f, 104.0f, 0.0f));
        posBidder.Add(new Vector3(225.0f, 104.0f, 0.0f));
        m_cardsPosAfterFlip.Add(posBidder);
        
        posBidder = new List<Vector3>();
        posBidder.Add(new Vector3(336.0f, 0.0f, 0.0f));
        posBidder.Add(new Vector3(356.0f, 0.0f, 0.0f));
        m_cardsPosAfterFlip.Add(posBidder);

        posBidder = new List<Vector3>();
        posBidder.Add(new Vector3(253.0f, -60.0f, 0.0f));
        posBidder.Add(new Vector3(283.0f, -60.0f, 0.0f));
        m_cardsPosAfterFlip.Add(posBidder);


        posBidder = new List<Vector3>();
        posBidder.Add(new Vector3(-10.0f, -60.0f, 0.0f));
        posBidder.Add(new Vector3(20.0f, -60.0f, 0.0f));
        m_cardsPosAfterFlip.Add(posBidder);

        posBidder = new List<Vector3>();
        posBidder.Add(new Vector3(-275.0f, -60.0f, 0.0f));
        posBidder.Add(new Vector3(-245.0f, -60.0f, 0.0f));
        m_cardsPosAfterFlip.Add(posBidder);

        posBidder = new List<Vector3>();
        posBidder.Add(new Vector3(-316.0f, 0.0f, 0.0f));
        posBidder.Add(new Vector3(-336.0f, 0.0f, 0.0f));
        m_cardsPosAfterFlip.Add(posBidder);

        posBidder = new List<Vector3>();
        posBidder.Add(new Vector3(-225.0f, 104.0f, 0.0f));
        posBidder.Add(new Vector3(-195.0f, 104.0f, 0.0f));
        m_cardsPosAfterFlip.Add(posBidder);
        
        m_cardRotation = new List<float>();

        m_cardRotation.Add(0.0f);
        m_cardRotation.Add(-90.0f);
        m_cardRotation.Add(0.0f);
        m_cardRotation.Add(0.0f);
        m_cardRotation.Add(0.0f);
        m_cardRotation.Add(90.0f);
        m_cardRotation.Add(0.0f);

        m_playersPos = new List<Vector3>();
        m_playersPos.Add(new Vector3(213.0f, 240.0f, 0.0f));
        m_playersPos.Add(new Vector3(490.0f, 35.0f, 0.0f));
        m_playersPos.Add(new Vector3(302.0f, -160.0f, 0.0f));
        m_playersPos.Add(new Vector3(0.0f, -160.0f, 0.0f));
        m_playersPos.Add(new Vector3(-302.0f, -160.0f, 0.0f));
        m_playersPos.Add(new Vector3(-490.0f, 35.0f, 0.0f));
        m_playersPos.Add(new Vector3(-213.0f, 240.0f, 0.0f));

        m_playersPosOmaha = new List<Vector3>();
        m_playersPosOmaha.Add(new Vector3(213.0f, 240.0f, 0.0f));
        m_playersPosOmaha.Add(new Vector3(503.0f, 24.0f, 0.0f));
        m_playersPosOmaha.Add(new Vector3(303.0f, -206.0f, 0.0f));
        m_playersPosOmaha.Add(new Vector3(5.0f, -206.0f, 0.0f));
        m_playersPosOmaha.Add(new Vector3(-300.0f, -206.0f, 0.0f));
        m_playersPosOmaha.Add(new Vector3(-503.0f, 24.0f, 0.0f));
        m_playersPosOmaha.Add(new Vector3(-202.0f, 240.0f, 0.0f));

        m_indicatorPos = new List<Vector3>();
        m_indicatorPos.Add(new Vector3(254.0f, 103.0f, 0.0f));
        m_indicatorPos.Add(new Vector3(304.0f, 19.0f, 0.0f));
        m_indicatorPos.Add(new Vector3(309.0f, -56.0f, 0.0f));
        m_indicatorPos.Add(new Vector3(-35.0f, -70.0f, 0.0f));
        m_indicatorPos.Add(new Vector3(-300.0f, -50.0f, 0.0f));
        m_indicatorPos.Add(new Vector3(-291.0f, 17.0f, 0.0f));
        m_indicatorPos.Add(new Vector3(-253.0f, 103.0f, 0.0f));

        m_indicatorPosOmaha = new List<Vector3>();
        m_indicatorPosOmaha.Add(new Vector3(254.0f, 103.0f, 0.0f));
        m_indicatorPosOmaha.Add(new Vector3(304.0f, 19.0f, 0.0f));
        m_indicatorPosOmaha.Add(new Vector3(309.0f, -56.0f, 0.0f));
        m_indicatorPosOmaha.Add(new Vector3(-35.0f, -70.0f, 0.0f));
        m_indicatorPosOmaha.Add(new Vector3(-300.0f, -50.0f, 0.0f));
        m_indicatorPosOmaha.Add(new Vector3(-327.0f, 17.0f, 0.0f));
        m_indicatorPosOmaha.Add(new Vector3(-253.0f, 103.0f, 0.0f));

        m_gameCardsPos = new List<Vector3>();
        m_gameCardsPos.Add(new Vector3(-110.0f, 0.0f, 0.0f));
        m_gameCardsPos.Add(new Vector3(-55.0f, 0.0f, 0.0f));
        m_gameCardsPos.Add(new Vector3(0.0f, 0.0f, 0.0f));
        m_gameCardsPos.Add(new Vector3(55.0f, 0.0f, 0.0f));
        m_gameCardsPos.Add(new Vector3(110.0f, 0.0f, 0.0f));

    }
    /// <summary>
    /// Built on first access and reused after that; the instance is never rebuilt.
    /// </summary>
    public static Settings GetInstance
    {
        get
        {
            if (m_settings == null)
            {
                m_settings = new Settings();
            }
            return m_settings;
        }
    }

    /// <summary>
    /// The omaha table is used only when gameType equals exactly "omaha"; any other value returns
    /// the two-card table. The stored list itself is returned, so a caller that modifies it changes
    /// the table for every later caller.
    /// </summary>
    public List<Vector3> GetCardPos(int id)
    {
        if (Global.gameType == "omaha")
        {
            return m_cardPosOmaha[id];
        }
        return m_cardPos[id];
    }

    /// <summary>
    /// Not switched by game type, so omaha tables also get these two-entry lists.
    /// </summary>
    public List<Vector3> GetCardPosAfterFlip(int id)
    {
        return m_cardsPosAfterFlip[id];
    }

    public float GetCardRotation(int id)
    {
        return m_cardRotation[id];
    }

    /// <summary>
    /// Uses the same game-type switch as GetCardPos; id is a slot from 0 to 6.
    /// </summary>
    public Vector3 GetPlayerPos(int id)
    {
        if (Global.gameType == "omaha")
        {
            return m_playersPosOmaha[id];
        }
        return m_playersPos[id];
    }

    /// <summary>
    /// Same switch again, so only slot 5 gives a different result under omaha.
    /// </summary>
    public Vector3 GetIndicatorPos(int id)
    {
        if (Global.gameType == "omaha")
        {
            return m_indicatorPosOmaha[id];
        }
        return m_indicatorPos[id];
    }

    /// <summary>
    /// Valid ids run from 0 to 4; any other index throws.
    /// </summary>
    public Vector3 GetGameCardsPos(int id)
    {
        return m_gameCardsPos[id];
    }
}
